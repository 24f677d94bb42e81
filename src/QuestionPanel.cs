/*
 * Shows a question's text. On reveal it shows the answer and marks the question as shown, which
 * disables its cost button next time. ShowAnswer needs InitQuestion first.
 */
using UnityEngine;
using Text = UnityEngine.UI.Text;

public class QuestionPanel : GALMEZA.Patterns.Singleton<QuestionPanel> {
	public Text questionText;
	
	private QuestionStruct activeQuestion;

	public void ShowAnswer () {
		activeQuestion.IsShowed = true;
		QuestionManager.Instance.SetShowed ( activeQuestion );
		questionText.text = activeQuestion.Answer;
	}

	public void InitQuestion ( QuestionStruct question ) {
		activeQuestion = question;
		questionText.text = question.Question;
	}
}
