using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIManager : Singleton<UIManager>
{
    public enum EUITransitionMode
    {
		/// <summary>
		/// Hide runs only on the currently displayed set; layers that are still transitioning out
		/// are not displayed, so they are left alone.
		/// </summary>
		defaultMode,	// no code to call, but we increment the enum for hideOnLayer
		hideOnLayer,
		hideAll,
	}
	
	public List<InterfaceLayer> layers = new List<InterfaceLayer>();
	
	public string displayUIOnStart = "MainMenu";
	
	/// <summary>
	/// Display a layer
	/// </summary>
	/// <returns>true if our layer is valid</returns>
	/// <param name="uiLayerName">UI layer name.</param>
	public bool Display(string uiLayerName, EUITransitionMode mode = EUITransitionMode.defaultMode)
    {
		//find our layer
		InterfaceLayer layer = layers.Find(delegate(InterfaceLayer l) { return (l.layerName == uiLayerName); });
		if (layer == null)
			return false;
		
		//get our list of already displayed interfaces
		List<InterfaceLayer> list = layers.FindAll(delegate(InterfaceLayer l) { return (l.isDisplayed == true); });
		
		switch (mode)
        {
			case EUITransitionMode.hideAll:
				//hide all launched UIs
				foreach (InterfaceLayer tLayer in list)
					tLayer.Hide();
				break;
			
			case EUITransitionMode.defaultMode:
				//hide all on our layer
				list = list.FindAll(delegate(InterfaceLayer l) { return (l.layer == layer.layer); });
				foreach (InterfaceLayer tLayer in list)
					tLayer.Hide();
				break;
			
			//currently default, but too lazy to remove it
			case EUITransitionMode.hideOnLayer:
				//hide all on our layer
				list = list.FindAll(delegate(InterfaceLayer l) { return (l.layer == layer.layer); });
				foreach (InterfaceLayer tLayer in list)
					tLayer.Hide();
				break;
		}
		
		// Show runs after the hides, so the new layer's transition starts in the same frame as
		// theirs.
		layer.Show();
		return true;
	}
	
	/// <summary>
	/// Hide a layer
	/// 
	/// Should only be called with the single_instance_layer tag
	/// </summary>
	/// <returns>true if our layer is valid</returns>
	/// <param name="uiLayerName">UI layer name.</param>
	public bool Hide(string uiLayerName)
    {
		//find our layer
		InterfaceLayer layer = layers.Find(delegate(InterfaceLayer l) { return (l.layerName == uiLayerName); });
		if (layer == null)
			return false;
		
		layer.Hide();
		
		return true;
	}
	
	/// <summary>
	/// Destroy a layer
	/// 
	/// Should only be called with the single_instance_layer tag, and only once that single instance layer calls Hide()
	/// </summary>
	/// <returns>true if our layer was valid</returns>
	/// <param name="uiLayerName">UI layer name.</param>
	public bool Destroy(string uiLayerName)
    {
		//find our layer
		InterfaceLayer layer = layers.Find(delegate(InterfaceLayer l) { return (l.layerName == uiLayerName); });
		if (layer == null)
			return false;
		
		// The layer is removed from the list before destruction so later name lookups never return
		// a destroyed layer.
		layers.Remove(layer);
		
		// This calls Object.Destroy (the one-argument overload), not this method, so there is no
		// recursion.
		Destroy(layer.gameObject);
		
		return true;
	}
	
	/// <summary>
	/// Hides all.
	/// </summary>
	public void HideAll()
    {
		//get our list of already displayed interfaces
		List<InterfaceLayer> list = layers.FindAll(delegate(InterfaceLayer l) { return (l.isDisplayed == true); });
		
		//hide all launched UIs
		foreach (InterfaceLayer tLayer in list)
			tLayer.Hide();
	}

	IEnumerator Start()
    {
		//wait for all our layers to wake, otherwise a hide call might be ignored since the layer wasn't awoken yet (set to not displayed)
		yield return new WaitForSeconds(0.1f);
		
		// An empty name skips the startup screen; an unknown name returns false silently.
		if (string.IsNullOrEmpty(displayUIOnStart) == false)
			Display(displayUIOnStart);
	}
}
