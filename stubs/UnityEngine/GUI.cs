// Plain stand-in for the Unity engine: GUI.Box/GUI.Label record what was drawn this frame (EngineHost.guiDrawn).
namespace UnityEngine
{
	public static class GUI
	{
		public static void Box(Rect position, string text)
		{
			EngineHost.guiDrawn.Add(new GUIRecord { kind = "Box", rect = position, text = text });
		}

		public static void Label(Rect position, string text)
		{
			EngineHost.guiDrawn.Add(new GUIRecord { kind = "Label", rect = position, text = text });
		}
	}
}
