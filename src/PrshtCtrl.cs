/*
 * Animates a parachute sprite attached to a parent sprite through three states: closed, opening
 * and opened. Open starts the opening state and shows the object. Update then grows its scale
 * until it reaches one, keeping it resting on top of the parent. Close hides it and shrinks it
 * back, while IsOpened and IsClosed let callers query the state.
 */
using UnityEngine;

public class PrshtCtrl : MonoBehaviour
{
	/// <summary>
	/// Growth in scale units per second on both axes; starting from 0.1 after Close, reaching 1
	/// takes 0.9 / 2 = 0.45 s.
	/// </summary>
	const float speed = 2.0f;

	enum ParashuteState
	{
		psClosed,
		psOpening,
		psOpened
	};

	ParashuteState prshtState;
	SpriteRenderer spRend;
	float sprExtentsY;

    //------------------------------------------------------------------------------

    // Use this for initialization
    void Start()
	{
		spRend = GetComponent<SpriteRenderer>();
	}

    //------------------------------------------------------------------------------

    // Update is called once per frame
    void Update()
	{
		if (prshtState == ParashuteState.psOpening) {
			transform.localScale = new Vector2(transform.localScale.x + 
				speed * Time.deltaTime, 
				transform.localScale.y + speed * Time.deltaTime);
			// Both axes must reach 1 before the scale snaps to exactly one, which removes the last
			// frame's overshoot.
			if (transform.localScale.x >= 1) {
				if (transform.localScale.y >= 1) {
					transform.localScale = Vector2.one;
					prshtState = ParashuteState.psOpened;
				}
			}
			// Adding the parent's half height to the parachute's own half height places it just
			// above the parent; this is recomputed every frame because its own extents grow.
			transform.localPosition = new Vector2(
				transform.localPosition.x, 
				sprExtentsY + spRend.bounds.extents.y);
		}
	}

    //------------------------------------------------------------------------------

    // Start Parachute animation (slowdown of movement)
    public void Open()
	{
		// Ignored unless closed, so repeated Open calls do not restart the growth.
		if (prshtState == ParashuteState.psClosed) {
			prshtState = ParashuteState.psOpening;
			gameObject.SetActive(true);
			sprExtentsY = transform.parent.gameObject.
				GetComponent<SpriteRenderer>().bounds.extents.y;
		}
	}

    //------------------------------------------------------------------------------

    // Close Parachute
    public void Close()
	{
		// 0.1 is the scale that the next Open grows from.
		transform.localScale = new Vector2(0.1f, 0.1f);
		gameObject.SetActive(false);
		prshtState = ParashuteState.psClosed;
	}

    //------------------------------------------------------------------------------

    public bool IsOpened()
	{
		return prshtState == ParashuteState.psOpened;
	}

    //------------------------------------------------------------------------------

    public bool IsClosed()
	{
		return prshtState == ParashuteState.psClosed;
	}

    //------------------------------------------------------------------------------
}
