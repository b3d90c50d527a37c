/*
 * Finds child UILabels, UIButtons and UISprites by GameObject name and changes their text, colour,
 * enabled state or sprite. After the first successful search for a name, the result is kept in
 * that type's dictionary, so later calls skip GetComponentsInChildren. A name that matches nothing
 * is searched again on every call; the label and sprite methods also log a warning.
 * GetComponentsInChildren is called without includeInactive, so children that are inactive at
 * search time are not found.
 */
using UnityEngine;
using System.Collections.Generic;

using Runner;


	public class UIMenuElement : MonoBehaviour {
		private Dictionary<string, UILabel>         labels  = new Dictionary<string, UILabel>();
		private Dictionary<string, List<UIButton>>  buttons = new Dictionary<string, List<UIButton>>();
		private Dictionary<string, UISprite>        sprites = new Dictionary<string, UISprite>();

		public void SetLabel (string name, string text)
		{
			UILabel foundLabel = null;
			
			if (!labels.TryGetValue(name, out foundLabel))
			{
				// The first child in hierarchy order with the name wins; later duplicates are
				// ignored.
				var list = gameObject.GetComponentsInChildren<UILabel>();
				foreach (var e in list)
					if (e.name == name) { foundLabel = e; labels.Add(name, e); break; }
			}
			
			if (foundLabel == null)
			{
				Debug.LogWarning ("No label with the name : " + name + " found within children", gameObject);
				return;
			}
			
			foundLabel.text = text;
		}

		/// <summary>
		/// Same lookup and cache as the text overload, but sets the colour.
		/// </summary>
		public void SetLabel (string name, Color col)
		{
			UILabel foundLabel = null;
			
			if (!labels.TryGetValue(name, out foundLabel))
			{
				var list = gameObject.GetComponentsInChildren<UILabel>();
				foreach (var e in list)
					if (e.name == name) { foundLabel = e; labels.Add(name, e); break; }
			}
			
			if (foundLabel == null)
			{
				Debug.LogWarning ("No label with the name : " + name + " found within children", gameObject);
				return;
			}
			
			foundLabel.color = col;
		}

		/// <summary>
		/// Unlike labels and sprites, gathers every child button with the name, so one call can
		/// switch several buttons.
		/// </summary>
		public void ButtonActivity (string name, bool active)
		{
			List<UIButton> foundButtons = null;
			
			if (!buttons.TryGetValue(name, out foundButtons))
			{
				foundButtons = new List<UIButton>();
				
				var list = gameObject.GetComponentsInChildren<UIButton>();
				foreach (var e in list)
					if (e.name == name) { foundButtons.Add(e); }
					
				// An empty list is not stored, so a later call searches again.
				if (foundButtons.Count > 0)
					buttons.Add(name, foundButtons);
			}
			
			if (foundButtons == null)
			{
				Debug.LogWarning ("No button with the name : " + name + " found within children", gameObject);
				return;
			}

			foreach (var b in foundButtons)
			{
				// The collider is switched on whatever active is, leaving isEnabled to decide the
				// button's state.
				Collider col = b.collider;
				if (col != null)
					col.enabled = true;

				b.isEnabled = active;
			}
		}

		public void SetSprite (string name, string spriteName)
		{
			UISprite foundSprite = null;
			
			if (!sprites.TryGetValue(name, out foundSprite))
			{
				var list = gameObject.GetComponentsInChildren<UISprite>();
				foreach (var e in list)
					if (e.name == name) { foundSprite = e; sprites.Add(name, e); break; }
			}
			
			if (foundSprite == null)
			{
				Debug.LogWarning ("No sprite with the name : " + name + " found within children", gameObject);
				return;
			}
			
			foundSprite.spriteName = spriteName;
		}
	}
