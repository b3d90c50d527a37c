using UnityEngine;

public class CFX_AutodestructWhenNoChildren : MonoBehaviour 
{
	void Update() 
	{
		//Destroy the gameObject if it does not have any children left.
		//Assuming all the children are CFX prefabs.
		if (transform.childCount == 0)
		{
            // Also fires on the first frame if the holder starts with no children.
            Destroy(this.gameObject);
		}
	}
}
