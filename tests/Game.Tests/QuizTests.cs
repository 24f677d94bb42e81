using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Section K: the trivia quiz over Questions.db, clicked through as a player would.</summary>
    public class QuizTests : GameTest
    {
        static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        static string[] Labels(Transform root) => root.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Text>().text).ToArray();
        static Button ButtonOf(Transform root, string label) => root.Cast<Transform>().First(t => t.gameObject.activeSelf && t.GetComponent<Text>().text == label).GetComponent<Button>();

        [Fact]
        public void QuizListsThemesThenQuestionsByCostAndRevealsAnswers()
        {
            // No Questions.db on the device yet: the quiz copies the shipped one from StreamingAssets on first use.
            var screens = new[] { new GameObject("Themes"), new GameObject("Questions"), new GameObject("Question") };
            var ui = Add<GameInterface>("GameInterface");
            ui.Screens = screens;
            ui.background = Add<Image>("Background");
            var themesRoot = Add<CategoryInterface>("Categories").ThemesRoot = new GameObject("ThemesRoot").transform;
            var questionsRoot = Add<QuestionsInterface>("QuestionsList").QuestionsRoot = new GameObject("QuestionsRoot").transform;
            var panel = Add<QuestionPanel>("QuestionPanel");
            panel.questionText = Add<Text>("QuestionText");
            Add<SmartPool>("SmartPool");
            var prefab = new GameObject("QuestionButton");
            prefab.SetActive(false);
            var button = prefab.AddComponent<QuestionButton>();
            Set(button, "_text", prefab.AddComponent<Text>());
            Set(button, "_button", prefab.AddComponent<Button>());
            Add<QuestionManager>("QuestionManager").QuestionButtonPrefab = prefab;

            Engine.Frame();
            Assert.Equal(new[] { true, false, false }, screens.Select(s => s.activeSelf));
            Assert.Equal(new[] { "Harry Potter", "The Lord Of The Rings", "Skyrim" }, Labels(themesRoot));

            ButtonOf(themesRoot, "Skyrim").onClick.Invoke();
            Assert.Equal(new[] { false, true, false }, screens.Select(s => s.activeSelf));
            Assert.Equal("Skyrim", ui.background.sprite.name);
            Assert.Equal(new[] { "100", "200", "300" }, Labels(questionsRoot));

            ButtonOf(questionsRoot, "200").onClick.Invoke();
            Assert.Equal(new[] { false, false, true }, screens.Select(s => s.activeSelf));
            Assert.Equal("Which city holds the Jarl's palace Dragonsreach?", panel.questionText.text);
            panel.ShowAnswer();
            Assert.Equal("Whiterun", panel.questionText.text);
            using (var db = new SQLite.SQLiteConnection(Path.Combine(DataPath, "Questions.db")))   // kept for the next launch
                Assert.Equal(1, db.ExecuteScalar<int>("select count(*) from Question where IsShowed and Answer = ?", "Whiterun"));

            // Back on the theme: the revealed question stays listed but can't be clicked again.
            ButtonOf(themesRoot, "Skyrim").onClick.Invoke();
            Assert.Equal(new[] { "100", "200", "300" }, Labels(questionsRoot));
            Assert.Equal(new[] { true, false, true }, questionsRoot.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Button>().interactable));
        }
    }
}
