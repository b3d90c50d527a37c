/*
 * On click, shows the layer named layerName; by default, displayed layers sharing its layer number
 * are hidden.
 */
using UnityEngine;

namespace Runner
{
    public class EnterUILayerOnNGUIClick : MonoBehaviour
    {
        public string layerName = string.Empty;

        private void OnClick()
        {
            UIManager.Instance.Display(layerName, UIManager.EUITransitionMode.defaultMode);
        }
    }
}
