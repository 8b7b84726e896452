/*
 * Builds a debug-only cheat menu by reflection. CreateGUI scans this assembly for subclasses of
 * Item, creates one of each with its parameterless constructor and keeps those whose IsValid
 * returns true. Each item turns its public methods marked with the nested attributes into
 * generated UI rows under a header, and those rows are parented into the scroll view's content. A
 * coroutine runs Item.Initialize only after the model manager reports it is initialized, so items
 * can read game state and find their own controls. A three-finger touch rebuilds the menu and
 * toggles it, and the input module's blocking is lifted while the menu is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Zenlevel.HOG.IO;
using Zenlevel.HOG.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zenlevel.HOG.CheatMenu
{

	///<summary>Cheat menu for the project</summary>
	public class CheatMenu : ASingleton<CheatMenu>, IHOGInitializable
	{
		#region Manageable Parameters

		/// <summary>
		/// Instantiated as the menu view; Initialize expects a ScrollRect on its root, and the
		/// ScrollRect's content receives the generated rows.
		/// </summary>
		[SerializeField]
		protected GameObject viewPrefab;

		#endregion


		protected GameObject cheatUI;
		/// <summary>
		/// Earliest time at which another three-finger touch is accepted; see Update.
		/// </summary>
		private float touchDelay = 0.0f;
		private ScrollRect cheatsPanel;
		/// <summary>
		/// Blocking state of the selective input module, saved when the menu opens and restored
		/// when it closes.
		/// </summary>
		private bool wasUIBlockedWhenCheatMenuOpened;

		/// <summary>
		/// Marks a parameterless method returning string; its result is read once when the row is
		/// built and is shown beside the label.
		/// </summary>
		public class Textfield : Attribute
		{
			public Textfield(string label)
			{
				this.Label = label;
			}

			public string Label { get; set; }
		}

		/// <summary>
		/// Marks a method that is invoked with no arguments when the generated button is clicked.
		/// </summary>
		public class Button : Attribute
		{
			public Button(string label)
			{
				this.Label = label;
			}

			public string Label { get; set; }
		}

		/// <summary>
		/// Marks a method that is called on every edit of a text input; Value seeds both the text
		/// and the placeholder.
		/// </summary>
		public class InputField : Attribute
		{
			public InputField(string label, string value = "")
			{
				this.Label = label;
				this.Value = value;
			}

			public string Label { get; set; }

			public string Value { get; set; }
		}

		/// <summary>
		/// Marks a method that is called with the new bool when the toggle changes; a property
		/// named after the method plus Initial overrides Value as the starting state.
		/// </summary>
		public class Toggle : Attribute
		{
			public Toggle(string label, bool value = false)
			{
				this.Label = label;
				this.Value = value;
			}

			public string Label { get; set; }

			public bool Value { get; set; }
		}

		/// <summary>
		/// Marks a method that is called with the new float when the slider moves; WholeNumbers
		/// snaps the slider to integers.
		/// </summary>
		public class Slider : Attribute
		{
			public Slider(string label, float minValue = 0, float maxValue = 100, float value = 0,
				bool wholeNumbers = false)
			{
				Label = label;
				MinValue = minValue;
				MaxValue = maxValue;
				Value = value;
				WholeNumbers = wholeNumbers;
			}

			public string Label { get; set; }

			public float MinValue { get; set; }

			public float Value { get; set; }

			public float MaxValue { get; set; }

			public bool WholeNumbers { get; set; }
		}

		/// <summary>
		/// Base for cheat groups: subclasses need a public parameterless constructor, are
		/// discovered by CreateGUI and describe their rows with attributes on public methods.
		/// </summary>
		public abstract class Item
		{
			/// <summary>
			/// Rows from the last Create call, header included; each control row is named after its
			/// method so that Initialize can look it up.
			/// </summary>
			protected List<GameObject> GameObjects;
			/// <summary>
			/// Preferred row height in layout units; headers use half of it.
			/// </summary>
			protected float buttonSize = 100f;

			/// <summary>
			/// Returning false keeps the item out of the menu entirely.
			/// </summary>
			public virtual bool IsValid()
			{
				return true;
			}

			public List<GameObject> Create()
			{
				List<GameObject> ret = new List<GameObject>();
				// GetMethods lists public methods, inherited ones included, and each marked method
				// produces at most one row.
				MethodInfo[] methodInformations = GetType().GetMethods();

				// Stays true until some method yields a row, so an item with no marked methods
				// contributes nothing, not even its header.
				bool headerEnabled = true;
				GameObject header = CreateHeader(GetType().Name);
				ret.Add(header);

				foreach (MethodInfo minfo in methodInformations)
				{
					object[] custom_attributes = minfo.GetCustomAttributes(true);

					// Only the first matching attribute in the array builds a row; the break skips
					// any others on the same method.
					for (int x = 0; x < custom_attributes.Length; x++)
					{
						var custom_attribute = custom_attributes[x];

						if (custom_attribute is Button)
						{
							headerEnabled = false;
							GameObject newButton = CreateButton((Button) custom_attribute, minfo);
							newButton.name = minfo.Name;
							ret.Add(newButton);
							break;
						}

						if (custom_attribute is Textfield)
						{
							headerEnabled = false;
							GameObject newTextField =
								CreateTextfield((Textfield) custom_attribute, minfo);
							newTextField.name = minfo.Name;
							ret.Add(newTextField);
							break;
						}

						if (custom_attribute is Slider)
						{
							headerEnabled = false;
							GameObject newSlider = CreateSlider((Slider) custom_attribute, minfo);
							newSlider.name = minfo.Name;
							ret.Add(newSlider);
							break;
						}

						if (custom_attribute is Toggle)
						{
							headerEnabled = false;
							GameObject newToggle = CreateToggle((Toggle) custom_attribute, minfo);
							newToggle.name = minfo.Name;
							ret.Add(newToggle);
							break;
						}

						if (custom_attribute is InputField)
						{
							headerEnabled = false;
							GameObject newInputField =
								CreateInputField((InputField) custom_attribute, minfo);
							newInputField.name = minfo.Name;
							ret.Add(newInputField);
							break;
						}
					}
				}

				if (headerEnabled)
				{
					ret.Remove(header);
					UnityEngine.Object.Destroy(header);
				}

				// Stored so that subclasses can find their own controls in Initialize, which
				// CreateGUI runs after Create.
				GameObjects = ret;
				return ret;
			}

			/// <summary>
			/// Runs once the model manager is initialized; override it to adjust controls from game
			/// state.
			/// </summary>
			public virtual void Initialize()
			{
			}

			/// <summary>
			/// Fills the parent's rect and asks for buttonSize height, so a layout group on the
			/// parent can stack rows at 100 units each by default.
			/// </summary>
			private GameObject CreateBaseGameObject()
			{
				var go = new GameObject();

				var rt = go.AddComponent<RectTransform>();
				rt.anchorMin = new Vector2(0f, 0f);
				rt.anchorMax = new Vector2(1f, 1f);
				rt.offsetMax = new Vector2(0f, 0f);
				rt.offsetMin = new Vector2(0f, 0f);
				rt.pivot = new Vector2(0.5f, 0.5f);
				rt.anchoredPosition = Vector2.zero;


				var fitter = go.AddComponent<LayoutElement>();
				fitter.preferredHeight = buttonSize;

				rt.position = Vector3.zero;

				go.AddComponent<CanvasRenderer>();
				return go;
			}

			/// <summary>
			/// Adds centered best-fit text in the built-in Arial font that fills the parent; the
			/// text is black by default, and callers on dark rows recolor it white.
			/// </summary>
			private GameObject CreateLabelText(string label, Transform parent)
			{
				var text = new GameObject();

				var textRect = text.AddComponent<RectTransform>();

				textRect.anchorMin = new Vector2(0f, 0f);
				textRect.anchorMax = new Vector2(1f, 1f);
				textRect.anchoredPosition = Vector2.zero;
				textRect.pivot = new Vector2(0.5f, 0.5f);
				textRect.offsetMax = new Vector2(0f, 0f);
				textRect.offsetMin = new Vector2(0f, 0f);

				text.AddComponent<CanvasRenderer>();

				var textComponent = text.AddComponent<Text>();
				textComponent.text = label;
				textComponent.font =
					(Font) Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
				textComponent.resizeTextForBestFit = true;
				textComponent.alignment = TextAnchor.MiddleCenter;
				textComponent.resizeTextMinSize = 10;
				textComponent.resizeTextMaxSize = 50;
				textComponent.color = Color.black;

				text.transform.SetParent(parent, false);

				return text;
			}

			private GameObject CreateButton(Button btn, MethodInfo method)
			{
				GameObject newButton = CreateBaseGameObject();

				CreateLabelText(btn.Label, newButton.transform);

				// The image gives the row a raycast target so that clicks reach the button.
				var image = newButton.AddComponent<Image>();
				image.color = new Color(1f, 1f, 1f, 0.6f);
				var buttonComponent = newButton.AddComponent<UnityEngine.UI.Button>();
				buttonComponent.interactable = true;

				newButton.AddComponent<Outline>();
				newButton.AddComponent<Shadow>();

				// The method is invoked on this item with an empty argument list, so it must take
				// no parameters.
				buttonComponent.onClick.AddListener(() =>
				{
					method.Invoke(this, new object[] { });
				});

				return newButton;
			}

			private GameObject CreateInputField(InputField inputField, MethodInfo method)
			{
				var ret = CreateBaseGameObject();
				var hlayout = ret.AddComponent<HorizontalLayoutGroup>();

				CreateLabelText(inputField.Label, ret.transform)
					.GetComponent<Text>()
					.color = Color.white;


				var inputObject = CreateBaseGameObject();
				inputObject.transform.SetParent(ret.transform, false);

				var textComponent = CreateLabelText(inputField.Value, inputObject.transform)
					.GetComponent<Text>();
				var placeHolder = CreateLabelText(inputField.Value, inputObject.transform)
					.GetComponent<Text>();
				textComponent.color = Color.white;
				placeHolder.color = Color.white;

				// The InputField sits on the row itself, while its text and placeholder both live
				// in the child and start with the attribute's Value.
				var inputComponent = ret.AddComponent<UnityEngine.UI.InputField>();
				inputComponent.interactable = true;
				inputComponent.placeholder = placeHolder;
				inputComponent.textComponent = textComponent;
				// Setting the text before the listener is added keeps the initial value from
				// invoking the method.
				inputComponent.text = inputField.Value;

				ret.AddComponent<Outline>();
				ret.AddComponent<Shadow>();

				// A single string parameter receives the edited text; any other signature gets an
				// array of nulls sized to its parameter count, so a parameterless method is called
				// with none.
				inputComponent.onValueChanged.AddListener((string v) =>
				{
					if (method.GetParameters().Length == 1 &&
						method.GetParameters()[0].ParameterType == typeof(string))
					{
						method.Invoke(this, new object[] { v });
					}
					else
					{
						method.Invoke(this, new object[method.GetParameters().Length]);
					}
				});

				return ret;
			}

			/// <summary>
			/// Invokes the marked method immediately and casts its result to string, so the shown
			/// value changes only when the menu is rebuilt.
			/// </summary>
			private GameObject CreateTextfield(Textfield btn, MethodInfo method)
			{
				var ret = CreateBaseGameObject();
				var hlayout = ret.AddComponent<HorizontalLayoutGroup>();
				CreateLabelText(btn.Label, ret.transform).GetComponent<Text>().color = Color.white;
				CreateLabelText((string) method.Invoke(this, new object[] { }), ret.transform)
					.GetComponent<Text>().color = Color.white;

				return ret;
			}

			/// <summary>
			/// The label is a 200-unit strip on the left, and the bar fills the rest, inset 200 on
			/// the left, 50 on the right and 15 at top and bottom.
			/// </summary>
			private GameObject CreateSlider(Slider sld, MethodInfo method)
			{
				var ret = CreateBaseGameObject();

				var background = CreateLabelText(sld.Label, ret.transform);
				background.GetComponent<Text>().color = Color.white;
				background.AddComponent<Outline>();
				background.AddComponent<Shadow>();

				var bgRec = background.GetComponent<RectTransform>();
				bgRec.anchorMin = new Vector2(0, 0);
				bgRec.anchorMax = new Vector2(0, 1);
				bgRec.pivot = new Vector2(0, 0.5f);
				bgRec.offsetMax = new Vector2(200, 0);

				// Adding an Image gives this object a RectTransform, which the GetComponent calls
				// below rely on.
				GameObject bar = new GameObject();
				bar.AddComponent<Image>().color = Color.gray;
				bar.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
				bar.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
				bar.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
				bar.GetComponent<RectTransform>().offsetMax = new Vector2(-50, -15);
				bar.GetComponent<RectTransform>().offsetMin = new Vector2(200, 15);
				bar.AddComponent<Outline>();
				bar.AddComponent<Shadow>();
				bar.transform.SetParent(ret.transform, false);

				// The handle spans the bar's height plus 10 above and below, and the Slider moves
				// its anchors to track the value.
				var handle = new GameObject();
				handle.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0.6f);
				handle.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0);
				handle.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
				handle.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
				handle.GetComponent<RectTransform>().offsetMax = new Vector2(25, 10);
				handle.GetComponent<RectTransform>().offsetMin = new Vector2(0, -10);
				handle.AddComponent<Outline>();
				handle.AddComponent<Shadow>();
				handle.transform.SetParent(bar.transform, false);


				var sliderComponent = bar.AddComponent<UnityEngine.UI.Slider>();
				sliderComponent.handleRect = handle.GetComponent<RectTransform>();
				sliderComponent.minValue = sld.MinValue;
				sliderComponent.maxValue = sld.MaxValue;
				sliderComponent.wholeNumbers = sld.WholeNumbers;
				sliderComponent.value = sld.Value;

				var sliderLabel = background.GetComponent<Text>();

				// A property named after the method plus Initial, if present, replaces the
				// attribute's starting value; any type that Convert.ToSingle accepts works.
				var property = GetType().GetProperty(method.Name + "Initial");
				if (property != null)
				{
					var vl = property.GetValue(this, null);
					sliderComponent.value = Convert.ToSingle(vl);
				}


				// The base label is captured once so each update rewrites it instead of appending;
				// for example, Speed at 2.5 shows Speed 2.5, and because G3 keeps three
				// significant digits, 1234 shows as 1.23E+03.
				string sliderLabelText = sliderLabel.text;
				sliderLabel.text = sliderLabelText + " " + sliderComponent.value.ToString("G3");


				// Added after the starting value is set, so building the row does not call the
				// method; a single float parameter receives the value, and other signatures get a
				// null for each parameter.
				sliderComponent.onValueChanged.AddListener(f =>
				{
					sliderLabel.text = sliderLabelText + " " + sliderComponent.value.ToString("G3");
					if (method.GetParameters().Length == 1 &&
						method.GetParameters()[0].ParameterType == typeof(float))
					{
						method.Invoke(this, new object[] { f });
					}
					else
					{
						method.Invoke(this, new object[method.GetParameters().Length]);
					}
				});


				return ret;
			}

			/// <summary>
			/// Header rows show the item's type name at half the normal row height, which is 50
			/// units with the default size.
			/// </summary>
			private GameObject CreateHeader(string label)
			{
				var ret = CreateBaseGameObject();
				CreateLabelText(label, ret.transform).GetComponent<Text>().color = Color.white;

				var layout = ret.GetComponent<LayoutElement>();
				layout.preferredHeight = buttonSize / 2;

				return ret;
			}

			/// <summary>
			/// The grey and green squares share one rect at the row's right edge; the green one is
			/// the toggle's graphic, so it covers the grey one only while the toggle is on.
			/// </summary>
			private GameObject CreateToggle(Toggle tgl, MethodInfo method)
			{
				var ret = CreateBaseGameObject();

				CreateLabelText(tgl.Label, ret.transform);
				var image = ret.AddComponent<Image>();
				image.color = new Color(1f, 1f, 1f, 0.6f);
				var toggle = ret.AddComponent<UnityEngine.UI.Toggle>();
				toggle.interactable = true;
				toggle.isOn = tgl.Value;

				GameObject bg = new GameObject();
				bg.AddComponent<Image>();
				bg.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
				bg.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
				bg.GetComponent<RectTransform>().pivot = new Vector2(1.5f, 0.5f);
				bg.GetComponent<RectTransform>().offsetMax = new Vector2(-5, -5);
				// Each square spans from buttonSize left of the right edge to 5 units inside it,
				// inset 5 at top and bottom.
				bg.GetComponent<RectTransform>().offsetMin =
					new Vector2(-buttonSize, 5);
				bg.AddComponent<Outline>();
				bg.AddComponent<Shadow>();
				bg.GetComponent<Image>().color = Color.grey;
				bg.transform.SetParent(ret.transform, false);

				bg = new GameObject();
				bg.AddComponent<Image>();
				bg.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
				bg.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
				bg.GetComponent<RectTransform>().pivot = new Vector2(1.5f, 0.5f);
				bg.GetComponent<RectTransform>().offsetMax = new Vector2(-5, -5);
				bg.GetComponent<RectTransform>().offsetMin =
					new Vector2(-buttonSize, 5);
				bg.AddComponent<Outline>();
				bg.AddComponent<Shadow>();
				bg.GetComponent<Image>().color = Color.green;
				bg.transform.SetParent(ret.transform, false);

				toggle.graphic = bg.GetComponent<Image>();

				ret.AddComponent<Outline>();
				ret.AddComponent<Shadow>();

				// Unlike sliders, toggles log a warning when there is no matching Initial property
				// and then keep the attribute's Value.
				PropertyInfo initProp = GetType().GetProperty(method.Name + "Initial");
				if (initProp == null)
				{
					Zenlevel.Logging.HogLog.LogWarning(method.Name +
						" does not have an initial value property (CheatMenu).", -1);
				}
				else
				{
					object value = initProp.GetValue(this, null);
					toggle.isOn = Convert.ToBoolean(value);
				}

				// Added last, so setting isOn above does not invoke the method; a single bool
				// parameter gets the new state.
				toggle.onValueChanged.AddListener(b =>
				{
					if (method.GetParameters().Length == 1 &&
						method.GetParameters()[0].ParameterType == typeof(bool))
					{
						method.Invoke(this, new object[] { b });
					}
					else
					{
						method.Invoke(this, new object[method.GetParameters().Length]);
					}
				});

				return ret;
			}
		}

		#region Aggregation

		#endregion


		#region State & Properties

		/// <summary>
		/// Items found by the latest CreateGUI; the list is cleared and refilled on each rebuild.
		/// </summary>
		private readonly List<Item> items = new List<Item>();

		#endregion

		#region Methods

		/// <summary>ToggleShow() shows or hides the cheat menu</summary>
		public void ToggleShow()
		{
			// Requires Initialize to have created cheatUI; the new state is the opposite of the
			// view's own active flag.
			bool show = !cheatUI.activeSelf;

			var inputModule =
				EventSystem.current.currentInputModule as SelectiveInputModule;
			if (inputModule != null)
			{
				if (show)
				{
					// Blocking is lifted so the menu stays usable while game input is blocked, and
					// closing puts the saved state back.
					this.wasUIBlockedWhenCheatMenuOpened = inputModule.Block;
					inputModule.Block = false;
				}
				else
				{
					inputModule.Block = this.wasUIBlockedWhenCheatMenuOpened;
				}
			}

			//move the cheat menu to front of the canvas (effectively on top)
			cheatUI.transform.SetAsLastSibling();
			cheatUI.SetActive(show);
		}

		/// <summary>
		/// Three simultaneous touches toggle the menu at most once per second: a trigger at time
		/// 10.2 sets the next allowed time to 11.2, so holding the gesture does not make it
		/// flicker.
		/// </summary>
		protected void Update()
		{
			if (UnityEngine.Input.touchCount == 3 &&
				UnityEngine.Time.time > this.touchDelay)
			{
				this.touchDelay = UnityEngine.Time.time + 1f;
				// Because the menu is rebuilt before each toggle, closing it also recreates every
				// item and row.
				this.CreateGUI();
				this.ToggleShow();
			}
		}

		/// <summary>
		/// In non-debug builds the component destroys itself and nothing is built; otherwise the
		/// view is created hidden under the debug canvas and filled once.
		/// </summary>
		public void Initialize()
		{
			if (!Debug.isDebugBuild)
			{
				UnityEngine.Object.Destroy(this);
				return;
			}

			this.cheatUI = UnityEngine.Object.Instantiate(viewPrefab);
			this.cheatsPanel = cheatUI.GetComponent<ScrollRect>();
			cheatUI.transform.SetParent(
				ASingleton<DebugCanvas>.Instance.GameObject.transform, false);
			this.cheatUI.SetActive(false);
			this.CreateGUI();
		}

		public void CreateGUI()
		{
			// Each rebuild creates fresh item instances, so state kept in item fields, such as a
			// chosen index, starts over.
			items.Clear();

			var asm = Assembly.GetAssembly(typeof(CheatMenu));
			foreach (var type in asm.GetTypes())
			{
				if (type.IsSubclassOf(typeof(Item)))
				{
					// Every Item subclass in this assembly needs a public parameterless
					// constructor for this call.
					var testMethod = Activator.CreateInstance(type) as Item;
					if (testMethod.IsValid())
					{
						items.Add(testMethod);
					}
				}
			}

			// Unity defers Destroy to the end of the frame, so old rows can sit briefly beside the
			// new ones.
			foreach (Transform child in this.cheatsPanel.content)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}

			foreach (var item in items)
			{
				foreach (GameObject obj in item.Create())
				{
					obj.transform.SetParent(this.cheatsPanel.content, false);
				}

				StartCoroutine(Initialize(item));
			}
		}

		/// <summary>
		/// Polls once per frame until the model manager is initialized; if it already is, the item
		/// initializes during StartCoroutine itself.
		/// </summary>
		private IEnumerator Initialize(Item item)
		{
			while (!ASingleton<ModelManager>.Instance.IsInitialized)
			{
				yield return null;
			}

			item.Initialize();
		}

		#endregion
	}
}
