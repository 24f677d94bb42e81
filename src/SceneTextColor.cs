/*
 * Holds a list of colours set in the Inspector for other code to read.
 */
using UnityEngine;

public class SceneTextColor : MonoBehaviour {
	public Color[] AvalibleColors;
}
