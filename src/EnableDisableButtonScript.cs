/*
 * Lets UI events show or hide this script's own GameObject.
 */
using UnityEngine;

public class EnableDisableButtonScript : MonoBehaviour {

	public void SetEnable()
	{
		gameObject.SetActive(true);
	}

	public void SetDisable()
	{
		gameObject.SetActive(false);
	}

}
