/*
 * Fills the attached Text with the translation of localizedKey at start and again whenever
 * LanguageManager reports a language change. The handler is removed on destroy only if the manager
 * still has an instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
	[RequireComponent (typeof(Text))]
	public class LocalizedText : MonoBehaviour 
	{
		Text textObject;
		public string localizedKey = "INSERT_KEY_HERE";
		
		void Start () {
			textObject = GetComponent<Text>();
			
			var languageManager = LanguageManager.Instance;
			languageManager.OnChangeLanguage += OnChangeLanguage;
			
			OnChangeLanguage(languageManager);
		}
		
		void OnDestroy()
		{
			if (LanguageManager.HasInstance)
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}
		
		void OnChangeLanguage(LanguageManager languageManager)
		{
			// The manager passed in is not used; the text is read from LanguageManager.Instance.
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
