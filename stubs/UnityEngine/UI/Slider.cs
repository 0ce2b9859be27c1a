// Stand-in for the Unity engine: the UI slider, holding its value and telling its listeners when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour
	{
		float current;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float value
		{
			get { return current; }
			set
			{
				if (current == value) return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}

		public class SliderEvent : UnityEvent<float>
		{
		}
	}
}
