/*
 * Wraps an NGUI label that shows an integer, with an optional second label for prefix text. The
 * number is stored in Value even when no label was found. Initialize must run first, because the
 * prefix lookup by name searches under the stored root.
 */
using UnityEngine;

namespace appUICommonClass
{
	internal class CommonLabel
	{
		private GameObject root;
		private UILabel label;
		private UILabel prefixLabel;
		private int value;
		public GameObject Root
		{
			get
			{
				return this.root;
			}
		}
		public int Value
		{
			get
			{
				return this.value;
			}
		}
		public void Initialize(GameObject obj)
		{
			this.root = obj;
			this.label = obj.GetComponent<UILabel>();
		}
		public void Initialize(GameObject obj, string labelName)
		{
			this.root = obj;
			// When no child has that name, label stays null and SetValue only stores the number.
			GameObject gameObject = NGUIUtil.FindChildAll(obj, labelName, true);
			if (gameObject != null)
			{
				this.label = gameObject.GetComponent<UILabel>();
			}
		}
		public void SetPrefixLabel(string name)
		{
			this.SetPrefixLabel(NGUIUtil.FindChildAll(this.root, name, true));
		}
		public void SetPrefixLabel(GameObject obj)
		{
			if (obj != null)
			{
				this.prefixLabel = obj.GetComponent<UILabel>();
			}
		}
		public void SetPrefix(string in_prefix)
		{
			if (this.prefixLabel != null)
			{
				this.prefixLabel.text = in_prefix;
			}
		}
		public void SetValue(int in_value)
		{
			this.value = in_value;
			if (this.label != null)
			{
				this.label.text = this.value.ToString();
			}
		}
	}
}
