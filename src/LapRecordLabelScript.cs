/*
 * On each enable it replays the first slide and fades in. Two seconds later it fades out while
 * playing the second slide. DisableThis hides the object, so the next enable restarts the
 * sequence.
 */
using UnityEngine;
using System.Collections;

public class LapRecordLabelScript : MonoBehaviour {
	public TweenAlpha t_alpha;
	public TweenPosition t_position1;
	public TweenPosition t_position2;
	public UILabel text_msg;
	
	void OnEnable() {		
		t_position1.ResetToBeginning();
		t_position1.PlayForward();
		t_alpha.ResetToBeginning();
		t_alpha.PlayForward();		
		StartCoroutine(FadeOut());
	}
	
	IEnumerator FadeOut() {
		yield return new WaitForSeconds(2.0f);
		t_alpha.PlayReverse();
		t_position2.ResetToBeginning();
		t_position2.PlayForward();
	}
	
	public void DisableThis() {
		gameObject.SetActive(false);
	}
}
