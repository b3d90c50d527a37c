/*
 * Every frame, colours this object's UISprite by the label's text: the first setables entry whose
 * ifText equals the text gives the colour; otherwise defaultColor is used.
 */
using UnityEngine;

public class UISpriteColorIfLabelText : MonoBehaviour {
	
	public LabelColor[] setables;
	public Color defaultColor = Color.white;
	private LabelColor currentMatch;
	public UILabel label;
	
	private string lastText;
	
	private UISprite sprite;

	[System.Serializable]
	public class LabelColor
	{
		public string ifText;
		public Color setColor = Color.white;
	}

	// Use this for initialization
	void Start () {
		// The sprite is looked up once here; if none is found, Update does nothing.
		if (sprite == null) sprite = gameObject.GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () {
		if (label == null || sprite == null) return;
		
		// An unchanged text skips the work; an empty lastText, before the first run or after an
		// empty text, forces a fresh check every frame.
		if (string.IsNullOrEmpty(lastText) == false)
    	{
            if (lastText == label.text)
                return;
        }
		
		// With no match yet, a non-matching text applies defaultColor.
		if (currentMatch == null)
		{
			foreach(LabelColor tc in setables)
			{
				if (tc.ifText == label.text)
				{
					currentMatch = tc;
					sprite.color = tc.setColor;
					break;
				}
			}
			
			if (currentMatch == null)
			{
				sprite.color = defaultColor;
			}
		}
		else
		{
			// The previous match still fits, so the colour stays as it is.
			if (currentMatch.ifText == label.text)
				return;
			
			// Cleared before searching, so a failed search falls back to defaultColor.
			currentMatch = null;
			
			foreach(LabelColor tc in setables)
			{
				if (tc.ifText == label.text)
				{
					currentMatch = tc;
					sprite.color = tc.setColor;
					break;
				}
			}
			
			if (currentMatch == null)
			{
				sprite.color = defaultColor;
			}
		}
		
		lastText = label.text;
	}
}
