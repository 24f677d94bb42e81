/*
 * Runs the quiz flow over one shared cached connection to Questions.db. Start shows screen 0 and
 * lists the distinct themes, InitQuestions lists a theme's questions, InitQuestion fills the
 * panel, and SetShowed writes a revealed question back. Theme changes go out as a static event, so
 * listeners such as the background need no reference to this object.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;


	
public class QuestionManager : GALMEZA.Patterns.Singleton<QuestionManager> {

	public enum Themes : byte {
		HarryPotter,
		Warcraft,
		TheLordOfTheRings,
		Skyrim,
		DarkSouls
	}

	/// <summary>
	/// The empty starting handler lets the event be raised without a subscriber.
	/// </summary>
	public static event Action <Themes> OnThemeChange = theme => { };
	private static readonly UltimateDataService QuestionsUltimateData = new UltimateDataService("Questions.db");

	public GameObject QuestionButtonPrefab;

	public void SetShowed ( QuestionStruct question ) {
		// Insert-or-replace keeps a single cached row per question when it is marked again.
		QuestionsUltimateData.InsertOrReplaceCache<QuestionStruct> ( question );
		QuestionsUltimateData.Rewrite<QuestionStruct> ();
	}
	

	public void Start () {
		GameInterface.Instance.SetActive ( 0 );
		CategoryInterface.Instance.InitThemes ( QuestionManager.Instance.QuestionButtonPrefab,
			QuestionsUltimateData
				.GetCachedTableOrCreate<QuestionStruct>()
				.Select ( x => x.Theme ).Distinct () );
	}

	public void InitQuestions ( QuestionStruct questionTheme ) {
		QuestionsInterface.Instance.InitQuestions ( questionTheme, QuestionButtonPrefab,
			QuestionsUltimateData.GetRecords<QuestionStruct,QuestionStruct>( x => x.Theme == questionTheme.Theme ) );
	}

	public void InitQuestion( QuestionStruct question ) {
		QuestionPanel.Instance.InitQuestion ( question );
	}

	public void SetTheme ( string themeName ) {
		OnThemeChange ( GALMEZA.Patterns.Base.StringToEnum <Themes> ( themeName ) );
	}

	public void SetTheme ( Themes theme ) {
		OnThemeChange ( theme );
	}
}
