/*
 * Tag types that capture attribute values as the base MarkupTag hands each name/value pair to
 * ProcessElement. JumpTag keeps only the value whose name equals its own tag name, while
 * CharacterTag maps id, state, pos and exp. Unknown names are ignored, and a repeated name
 * overwrites the earlier value.
 */
namespace Zenlevel.HOG.Markup
{
	public class JumpTag : MarkupTag
	{
		public const string NAME = "jump";

		public string Value { get; private set; }

		internal override void ProcessElement(string name, string value)
		{
			if (name == base.Name)
			{
				Value = value;
			}
		}
	}

	public class CharacterTag : MarkupTag
	{
		public const string NAME = "char";

		public string Id { get; private set; }

		public string States { get; private set; }

		public string Position { get; private set; }

		public string Expression { get; private set; }

		internal override void ProcessElement(string name, string value)
		{
			switch (name)
			{
			case "id":
				Id = value;
				break;
			case "state":
				States = value;
				break;
			case "pos":
				Position = value;
				break;
			case "exp":
				Expression = value;
				break;
			}
		}
	}
}
