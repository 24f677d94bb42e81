/*
 * Rebuilds the question button list. Every pooled object under QuestionsRoot is despawned, then
 * one button is spawned per question in ascending Cost order and initialized with that question.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GALMEZA.Patterns;
using GALMEZA.Reusable;

public class QuestionsInterface : Singleton<QuestionsInterface> {
	public Transform QuestionsRoot = null;

	public void InitQuestions(QuestionStruct questionTheme, GameObject questionButtonPrefab, IEnumerable<QuestionStruct> questionsData) {
		AutoSingletonMonoBehaviour<SmartPool>.Instance.DespawnAll(QuestionsRoot);
		foreach (var item in questionsData.OrderBy(x => x.Cost)) {
			var go = AutoSingletonMonoBehaviour<SmartPool>.Instance.Spawn(questionButtonPrefab, QuestionsRoot, Vector3.one);
			go.GetComponent<QuestionButton>().InitQuestion(item);
		}
	}
}
