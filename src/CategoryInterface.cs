/*
 * Rebuilds the theme list: it returns every pooled child of ThemesRoot to the pool, then spawns
 * one button per theme name and sets each up as a theme button.
 */
using System.Collections.Generic;
using UnityEngine;

public class CategoryInterface : GALMEZA.Patterns.Singleton<CategoryInterface> {

	public Transform ThemesRoot;
	
	public void InitThemes(GameObject questionButtonPrefab , IEnumerable<string> themes) {
		AutoSingletonMonoBehaviour<SmartPool>.Instance.DespawnAll ( ThemesRoot );
		foreach ( string theme in themes ) {
			AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn ( questionButtonPrefab, ThemesRoot, Vector3.one )
				.GetComponent <QuestionButton> ()
				.Init ( theme );
		}
	}
}
