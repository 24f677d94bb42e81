/*
 * One pooled button has two roles. Init makes it a theme button whose click shows screen 1 and
 * lists that theme's questions. InitQuestion makes it a cost button whose click shows screen 2
 * with the question. Listeners are cleared first because pooled buttons get initialised again.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class QuestionButton : MonoBehaviour {
	
	private QuestionStruct _activeQuestion;

	[SerializeField] private Text _text;
	[SerializeField] private Button _button;

	public void Init ( string theme ) {
		_activeQuestion = new QuestionStruct {Theme = theme};
		// Puts a space at lower-to-upper case changes, so TheLordOfTheRings reads The Lord Of The
		// Rings.
		_text.text = Regex.Replace ( _activeQuestion.Theme, "([a-z])([A-Z])", "$1 $2" );
		_button.onClick.RemoveAllListeners ();
		_button.onClick.AddListener(SetThisTheme);
	}

	public void InitQuestion(QuestionStruct question) {
		_activeQuestion = question;
		_text.text = question.Cost.ToString ();
		// Questions already revealed stay visible but can't be clicked.
		_button.interactable = !question.IsShowed;
		_button.onClick.RemoveAllListeners ();
		_button.onClick.AddListener(OpenQuestion);
	}

	public void SetThisTheme () {
		GameInterface.Instance.SetActive ( 1 );
		QuestionManager.Instance.SetTheme ( _activeQuestion.Theme );
		QuestionManager.Instance.InitQuestions ( _activeQuestion );
	}

	public void OpenQuestion () {
		GameInterface.Instance.SetActive ( 2 );
		QuestionManager.Instance.InitQuestion ( _activeQuestion );
	}
}
