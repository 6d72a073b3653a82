// Stand-in for MaterialUI's dialogs (DialogManager, DialogAlert, DialogPrompt): dialog objects with the title, body, input field and buttons the scripts use.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
	// Each dialog is built as:
	//   Dialog                       (container, destroyed when the dialog closes)
	//     Background                 (the dimming backdrop, child 0)
	//     DialogAlert | DialogPrompt (Canvas + the dialog component)
	//       Shadow
	//       Panel
	//         Icon
	//         Content
	//           Title                (Text)
	//           Body (alert, Text) | InputField (prompt: InputField + MaterialInputField, children Placeholder and Text)
	//           Buttons
	//             DismissiveButton   (Button, child Text; inactive without a dismissive text)
	//             AffirmativeButton  (Button, child Text)
	public static class DialogManager
	{
		static DialogPrompt prompt;

		public static DialogAlert ShowAlert(string bodyText, string titleText, ImageData icon)
		{
			return ShowAlert(bodyText, null, "OK", titleText, icon, null, null);
		}

		public static DialogAlert ShowAlert(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon, Action onDismissiveButtonClicked = null, string dismissiveButtonText = null)
		{
			DialogAlert alert = Build<DialogAlert>(titleText, icon, affirmativeButtonText, dismissiveButtonText);
			Text body = Child("Body", alert.content, 1).AddComponent<Text>();
			body.text = bodyText;
			alert.bodyText = body;
			alert.Wire(() => { if (onAffirmativeButtonClicked != null) onAffirmativeButtonClicked(); }, onDismissiveButtonClicked);
			return alert;
		}

		public static DialogPrompt ShowPrompt(string firstFieldName, Action<string> onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon, Action onDismissiveButtonClicked = null, string dismissiveButtonText = null)
		{
			DialogPrompt dialog = Build<DialogPrompt>(titleText, icon, affirmativeButtonText, dismissiveButtonText);
			GameObject field = Child("InputField", dialog.content, 1);
			InputField input = field.AddComponent<InputField>();
			Text placeholder = Child("Placeholder", field.transform).AddComponent<Text>();
			placeholder.text = firstFieldName;
			input.placeholder = placeholder;
			input.textComponent = Child("Text", field.transform).AddComponent<Text>();
			dialog.firstInputField = field.AddComponent<MaterialInputField>();
			dialog.Wire(() => { if (onAffirmativeButtonClicked != null) onAffirmativeButtonClicked(input.text); }, onDismissiveButtonClicked);
			prompt = dialog;
			return dialog;
		}

		public static void DestroyPrompt()
		{
			if (prompt != null) prompt.Hide();
			prompt = null;
		}

		/// <summary>
		/// The icon argument is never used in this stub, so the Icon image is left empty.
		/// MaterialUI instead shows the given icon in the dialog's title.
		/// </summary>
		static T Build<T>(string titleText, ImageData icon, string affirmativeText, string dismissiveText) where T : MaterialDialog
		{
			GameObject container = new GameObject("Dialog", typeof(RectTransform));
			Child("Background", container.transform).AddComponent<Image>();
			GameObject root = Child(typeof(T).Name, container.transform);
			root.AddComponent<Canvas>();
			T dialog = root.AddComponent<T>();
			Child("Shadow", root.transform).AddComponent<Image>();
			Transform panel = Child("Panel", root.transform).transform;
			Child("Icon", panel).AddComponent<Image>();
			dialog.content = Child("Content", panel).transform;
			dialog.titleText = Child("Title", dialog.content).AddComponent<Text>();
			dialog.titleText.text = titleText;
			Transform buttons = Child("Buttons", dialog.content).transform;
			dialog.buttonSection = new DialogButtonSection
			{
				dismissiveButton = MakeButton("DismissiveButton", buttons, dismissiveText),
				affirmativeButton = MakeButton("AffirmativeButton", buttons, affirmativeText),
			};
			dialog.buttonSection.dismissiveButton.gameObject.SetActive(!string.IsNullOrEmpty(dismissiveText));
			return dialog;
		}

		static Button MakeButton(string name, Transform parent, string label)
		{
			GameObject go = Child(name, parent);
			go.AddComponent<Image>();
			Child("Text", go.transform).AddComponent<Text>().text = label;
			return go.AddComponent<Button>();
		}

		static GameObject Child(string name, Transform parent, int siblingIndex = -1)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			if (siblingIndex >= 0) go.transform.SetSiblingIndex(siblingIndex);
			return go;
		}
	}

	[Serializable]
	public class DialogButtonSection
	{
		public Button affirmativeButton;
		public Button dismissiveButton;
	}

	public abstract class MaterialDialog : MonoBehaviour
	{
		public Text titleText;
		public DialogButtonSection buttonSection;
		internal Transform content;

		// A button runs its callback, then the dialog closes.
		internal void Wire(Action affirmative, Action dismissive)
		{
			buttonSection.affirmativeButton.onClick.AddListener(() => { affirmative(); Hide(); });
			buttonSection.dismissiveButton.onClick.AddListener(() => { if (dismissive != null) dismissive(); Hide(); });
		}

		public void Hide()
		{
			if (this != null) Destroy(transform.parent.gameObject);
		}
	}

	public class DialogAlert : MaterialDialog
	{
		public Text bodyText;
	}

	public class DialogPrompt : MaterialDialog
	{
		public MaterialInputField firstInputField;
	}

	// Sits beside the prompt's InputField.
	public class MaterialInputField : MonoBehaviour
	{
		public InputField inputField { get { return GetComponent<InputField>(); } }

		// MaterialUI redraws the field's validation state here; nothing is drawn in this stand-in.
		public void ValidateText() { }
	}
}
