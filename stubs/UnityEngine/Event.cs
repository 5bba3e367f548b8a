// Stand-in for UnityEngine.Event and EventType (Unity is not on this machine): the GUI event of the frame, made from Input:
// a KeyDown of the first key that went down this frame, else a Repaint.
using System;

namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4,
		Repaint = 7,
	}

	public class Event
	{
		static Event s_current;
		static int s_frame = -1;

		public EventType type = EventType.Repaint;
		public KeyCode keyCode;

		public static Event current
		{
			get
			{
				if (s_current == null || s_frame != Time.frameCount)
				{
					s_frame = Time.frameCount;
					s_current = new Event();
					foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
						if (Input.GetKeyDown(key))
						{
							s_current.type = EventType.KeyDown;
							s_current.keyCode = key;
							break;
						}
				}
				return s_current;
			}
		}
	}
}
