/*
 * Drives the quiz scene through its buttons and checks each of its three screens in turn: the
 * theme list, the cost list for a theme, and the question panel. Two helpers read the active
 * children of a list root, either their labels or the button behind a label. A revealed answer is
 * checked twice: in the on-device Questions.db, and when the theme is reopened, where that cost
 * button can no longer be clicked.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Section K: the trivia quiz over Questions.db, clicked through as a player would.</summary>
    public class QuizTests : GameTest
    {
        /// <summary>
        /// Inactive children are skipped, so only the entries the screen shows are returned, in
        /// child order. Each active child is expected to carry a Text.
        /// </summary>
        static string[] Labels(Transform root) => root.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Text>().text).ToArray();
        /// <summary>
        /// First throws if no active child shows the label, so a missing theme or cost fails the
        /// test at the click.
        /// </summary>
        static Button ButtonOf(Transform root, string label) => root.Cast<Transform>().First(t => t.gameObject.activeSelf && t.GetComponent<Text>().text == label).GetComponent<Button>();

        [Fact]
        public void QuizListsThemesThenQuestionsByCostAndRevealsAnswers()
        {
            // No Questions.db on the device yet: the quiz copies the shipped one from StreamingAssets on first use.
            Host.GameScenes.LoadQuiz();
            var ui = Object.FindObjectOfType<GameInterface>();
            var screens = ui.Screens;
            var themesRoot = ui.GetComponentInChildren<CategoryInterface>(true).ThemesRoot;
            var questionsRoot = ui.GetComponentInChildren<QuestionsInterface>(true).QuestionsRoot;
            var panel = ui.GetComponentInChildren<QuestionPanel>(true);
            // Screens and labels are checked only after one engine frame has run on the loaded
            // scene.
            Engine.Frame();
            // Screen order as used below: 0 is the theme list, 1 the costs of a theme, 2 the
            // question panel.
            Assert.Equal(new[] { true, false, false }, screens.Select(s => s.activeSelf));
            Assert.Equal(new[] { "Harry Potter", "The Lord Of The Rings", "Skyrim" }, Labels(themesRoot));

            ButtonOf(themesRoot, "Skyrim").onClick.Invoke();
            Assert.Equal(new[] { false, true, false }, screens.Select(s => s.activeSelf));
            Assert.Equal("Skyrim", ui.background.sprite.name);
            Assert.Equal(new[] { "100", "200", "300" }, Labels(questionsRoot));

            ButtonOf(questionsRoot, "200").onClick.Invoke();
            Assert.Equal(new[] { false, false, true }, screens.Select(s => s.activeSelf));
            Assert.Equal("Which city holds the Jarl's palace Dragonsreach?", panel.questionText.text);
            // The same panel text first shows the question, then the answer once ShowAnswer is
            // clicked.
            screens[2].transform.Find("ShowAnswer").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Whiterun", panel.questionText.text);
            // The path is the copy under DataPath, so the reveal must reach the database file;
            // exactly one Whiterun row is flagged as shown.
            using (var db = new SQLite.SQLiteConnection(Path.Combine(DataPath, "Questions.db")))   // kept for the next launch
                Assert.Equal(1, db.ExecuteScalar<int>("select count(*) from Question where IsShowed and Answer = ?", "Whiterun"));

            // Back to the themes and on the theme again: the revealed question stays listed but can't be clicked again.
            screens[2].transform.Find("Back").GetComponent<Button>().onClick.Invoke();
            // Each Back steps one screen up, so two clicks return from the panel to the theme
            // list.
            screens[1].transform.Find("Back").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(new[] { true, false, false }, screens.Select(s => s.activeSelf));
            ButtonOf(themesRoot, "Skyrim").onClick.Invoke();
            Assert.Equal(new[] { "100", "200", "300" }, Labels(questionsRoot));
            // The costs come back in the order 100, 200, 300; only the 200 question was revealed,
            // so only the middle button is not interactable.
            Assert.Equal(new[] { true, false, true }, questionsRoot.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Button>().interactable));
        }
    }
}
