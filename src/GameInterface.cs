/*
 * Shows only the chosen screen and, on every theme change, loads the background sprite from
 * Resources at Backgrounds/ plus the theme's name, such as Backgrounds/Skyrim.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInterface : GALMEZA.Patterns.Singleton<GameInterface> {

	public Image background;
	public GameObject [] Screens;

	private void OnEnable () {
		QuestionManager.OnThemeChange += ChangeBackground;
	}

	private void OnDisable () {
		QuestionManager.OnThemeChange -= ChangeBackground;
	}

	private void ChangeBackground ( QuestionManager.Themes theme ) {
		background.sprite = Resources.Load <Sprite> ( "Backgrounds/" + theme );
		
	}
	
	public void SetActive( GameObject screen ) {
		for ( int i = 0; i < Screens.Length; i++ )
			Screens [i].SetActive ( screen == Screens[i] );
	}

	public void SetActive ( int index ) {
		// The index must lie within Screens.
		SetActive ( Screens [index] );
	}
}
