/*
 * Demo component that plays a sample markup string through a MarkupTypewriter. Awake initializes
 * MarkupTextProcessor with no extra tag types. Start then sets up the typewriter with either the
 * serialized text or a built-in sample and begins playback.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Markup;
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	[AddComponentMenu("")]
	public class MarkupEngineExample : MonoBehaviour
	{
		[SerializeField]
		private MarkupTypewriter analyser;

		[SerializeField]
		private string text;

		private void Awake()
		{
			// Awake runs before Start, so the processor is initialized before any text is parsed.
			MarkupTextProcessor.Initialize(new KeyValuePair<string, System.Type>[0]);
		}

		private void Start()
		{
			// The sample is used only when the field is null, and an empty string is played as it
			// is. It exercises speed changes, an eased speed with an end value, a wait and bold
			// text.
			string text = this.text ?? "<speed=0.01/>Lorem ipsum dolor sit amet, consectetur adipiscing elit. Duis massa nisi, laoreet eget augue pellentesque, scelerisque tempus urna.<speed=0.5/> <b>OMG</b><speed=0.01 ease=easeInQuart end=0.0001/> Nunc id dui pharetra, imperdiet mauris in, ornare nibh. Vestibulum at tellus imperdiet, lacinia risus id, gravida odio.<wait=1/> Maecenas eget justo vulputate, gravida dui a, ullamcorper ex. Donec bibendum suscipit elementum. Quisque posuere erat at mauris posuere dapibus. Maecenas laoreet blandit metus, eu vehicula ante elementum nec. Aliquam sed metus ac massa ultricies lacinia quis dignissim nulla. Cras pulvinar tellus eu dolor mattis varius. Fusce eget dignissim erat. Morbi rutrum sed sapien quis varius. Pellentesque id tristique neque. Fusce tempus odio ante.";
			// Setup returns the typewriter itself, which lets Play be chained in the same
			// expression.
			analyser.Setup(text, 0.5f, -1f, PennerEasingFunctions.Function.Linear).Play();
		}
	}
}
