/*
 * Keeps a UI element pinned above a world target and shows its child widgets only when the target
 * is in view and close enough to the human player. Start finds any cameras that were not assigned,
 * caches the player's center of mass and caches a UIRect for each child, then hides the children.
 * Each Update raises the target point by y_offset and projects it through the game camera. When
 * visible, it moves the element to that spot in UI space, snaps it to whole units, layers nearer
 * targets on top and fades distant ones.
 */
using UnityEngine;

public class MyUIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;
	public bool disableIfInvisible = true;


	/// <summary>
	/// Distances are compared squared, so 3600 is 60 units and 2000 is about 44.7 units from the
	/// player.
	/// </summary>
	public float max_dist_sqr = 3600.0f;
	public float start_fade_dist_sqr = 2000.0f;
	public float y_offset = 2.0f;

	private Transform mTrans;
	private bool mIsVisible = false;
	Transform human_player;
	UIRect[] ui_rect_array;

	[HideInInspector] public string name_for_label;
	public UISprite flag_sprite;
	public UILabel name_label;

	void Awake ()
	{
		mTrans = transform;
	}

	void Start ()
	{
		if (target != null)
		{
			if (gameCamera == null)
			{
				gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
			}

			if (uiCamera == null)
			{
				uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			}

			// Starting hidden means the first Update that finds the target in view switches the
			// children on through the mIsVisible check.
			SetVisible(false);
		}
		else
		{	
			Debug.LogError("Expected to have 'target' set to a valid transform", this);
			enabled = false;
		}

		human_player = MainObjectScript.m_script.human_player.center_of_mass;

		// One slot per child, in the same order that SetVisible walks the children.
		ui_rect_array = new UIRect[mTrans.childCount];

		for(int i = 0, imax = mTrans.childCount; i < imax; i++)
		{
			ui_rect_array[i] = mTrans.GetChild(i).gameObject.GetComponent <UIRect>();
		}
	}

	/// <summary>
	/// Automatically hide the unit when it moves off-screen.
	/// </summary>

	void SetVisible (bool val)
	{
		mIsVisible = val;

		for(int i = 0, imax = mTrans.childCount; i < imax; i++)
		{
			NGUITools.SetActive(mTrans.GetChild(i).gameObject, val);
		}
	}

	/// <summary>
	/// Update the position of the billboard.
	/// </summary>

	void Update ()
	{
		Vector3 pos = target.position;
		pos.y += y_offset;

		Vector3 posUI = gameCamera.WorldToViewportPoint(pos);
		float dist_sqr = (human_player.position - target.position).sqrMagnitude;

		// Orthographic cameras skip the depth test. For perspective cameras, z > 0 means the point
		// is in front of the camera.
		bool inView = (gameCamera.isOrthoGraphic || posUI.z > 0f) && 
		(!disableIfInvisible || posUI.x > 0f && posUI.x < 1f && posUI.y > 0f && posUI.y < 1f) &&
		 dist_sqr < max_dist_sqr;

		if (mIsVisible != inView)
		{
			SetVisible(inView);
		}

		if (inView)
		{
			// Update the position
			transform.position = uiCamera.ViewportToWorldPoint(posUI);

			// Floor the local position to only deal with whole numbers
			posUI = mTrans.localPosition;
			posUI.x = Mathf.FloorToInt(posUI.x);
			posUI.y = Mathf.FloorToInt(posUI.y);
			posUI.z = 0f;
			mTrans.localPosition = posUI;


			// Depth drops as squared distance grows, so nearer targets draw over farther ones. For
			// example, dist_sqr 100 gives depth 4900.
			flag_sprite.depth = 5000 - Mathf.FloorToInt(dist_sqr);
			name_label.depth = 5000 - Mathf.FloorToInt(dist_sqr);


			if(dist_sqr > start_fade_dist_sqr && dist_sqr < max_dist_sqr)
			{
				// Linear fade with the defaults: dist_sqr 2800 gives 1 - 800/1600 = 0.5. It would
				// reach 0 at 3600, but inView already hides the element there.
				float alpha = 1.0f - (dist_sqr - start_fade_dist_sqr) / (max_dist_sqr - start_fade_dist_sqr);
				SetAlpha(alpha);
			}
			else
			{
				SetAlpha(1.0f);
			}
		}

	}

	void SetAlpha(float a)
	{
		for(int i = 0, imax = ui_rect_array.Length; i < imax; i++)
		{
			ui_rect_array[i].alpha = a;
		}
	}



}
