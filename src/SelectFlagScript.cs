/*
 * Holds a UICenterOnChild reference and has no behaviour of its own.
 */
using UnityEngine;

public class SelectFlagScript : MonoBehaviour {
	public UICenterOnChild center_on_child;
}
