/*
 * Coordinates the character's animation, its rotation and the inner and outer shields. Start finds
 * the animation and movement among the children and finds the shields by tag, so the other methods
 * rely on Start having run. Reset restores animation and rotation, re-initialises both shields'
 * radii and then hides the shields; PrepareForShoot hides the shields and turns the character
 * toward the bullet. The remaining methods pass radius queries and animations on to the shields,
 * where width means outer radius minus inner radius.
 */
using UnityEngine;

public class GameCharacterController : MonoBehaviour
{
	private CharacterAnimation _characterAnimation;
	private CharacterMovement _characterMovement;
	private ShieldInner _shieldInner;
	private ShieldOuter _shieldOuter;

	void Start()
	{
		this._characterAnimation = GetComponentInChildren<CharacterAnimation> ();
		this._characterMovement = GetComponentInChildren<CharacterMovement> ();
		this._shieldInner = GameObject.FindWithTag ("ShieldInner").GetComponent<ShieldInner> ();
		this._shieldOuter = GameObject.FindWithTag ("ShieldOuter").GetComponent<ShieldOuter> ();
	}

	void Update ()
	{
    }

	public void OpenShield()
	{
		this._shieldOuter.gameObject.SetActive (true);
		this._shieldInner.gameObject.SetActive (true);
	}

	public void CloseShield()
	{
		this._shieldOuter.gameObject.SetActive (false);
		this._shieldInner.gameObject.SetActive (false);
	}

    public void Reset()
    {
		AppData.Instance.DebugLog ("GameCharacterController: Resetting Character...");

        this._characterAnimation.Reset();
        this._characterMovement.Reset();
		// Radii are re-initialised before CloseShield hides the shields, so the next OpenShield
		// shows them at their initial size.
		this.InitShield ();
		this.CloseShield ();
	}

	public void ResetCharacterInfo()
	{
		GetComponent<CharacterInfo> ().Reset ();
	}

	public void InitShield()
	{
		AppData.Instance.DebugLog ("Initiating InnerShield");
		this._shieldInner.InitRadius ();
		AppData.Instance.DebugLog ("InnerShield radius set to " + this._shieldInner.GetRadius());
		this._shieldInner.InitTraceRadius ();

		this._shieldOuter.InitRadius ();
		this._shieldOuter.InitTraceRadius ();
	}

	public void PrepareForShoot()
	{
		this.CloseShield ();
		this._characterMovement.PrepareForShoot ();
	}

	public void SetDefaultShieldWidth(float newWidth)
	{
		float maxWidth = this._shieldOuter.GetInitialRadius ();

		AppData.Instance.DebugLog ("New Width given: " + newWidth);

		// Widths below 0.1 are ignored without logging.
		if (newWidth < 0.1) {
			return;
		}

		if (newWidth < maxWidth) {
			// The width becomes an inner radius: an outer initial radius of 5 and a newWidth of 2
			// give an inner default of 3. Widths equal to or above the outer radius are only
			// logged.
			float borderW = maxWidth - newWidth;
			this._shieldInner.SetDefaultRadius (borderW);
		} else {
			AppData.Instance.DebugLog("Cannot proceed the width (" + newWidth + ") is larger than the outer shield (" + maxWidth + ")");
		}
	}

	public float GetShieldWidth()
	{
		// The current width is the band between the radii; for example, outer 5 and inner 3 give
		// 2.
		return this._shieldOuter.GetRadius () - this._shieldInner.GetRadius ();
	}

	public float GetInitialWidth()
	{
		return this._shieldOuter.GetInitialRadius () - this._shieldInner.GetInitialRadius ();
	}

	public float GetInitialInnerShieldRadius()
	{
		return this._shieldInner.GetInitialRadius ();
	}

	public float GetInitialOuterShieldRadius()
	{
		return this._shieldOuter.GetInitialRadius ();
	}

	public float GetInnerShieldRadius()
	{
		return this._shieldInner.GetRadius ();
	}

	public float GetOuterShieldRadious()
	{
		return this._shieldOuter.GetRadius ();
	}

	public void AnimateInnerShieldToRadius(float newRadius)
	{
		this._shieldInner.AnimateToRadius (newRadius);
	}

	public void AnimateOuterShieldToRadius(float newRadius)
	{
		this._shieldOuter.AnimateToRadius (newRadius);
	}

	public bool IsAnimatingShields()
	{
		// True while either shield is still animating, so callers can wait for both to finish.
		return this._shieldInner.IsAnimating () || this._shieldOuter.IsAnimating ();
	}

	public bool HasFinishedAnimation_Explode()
	{
		return this._characterAnimation.HasFinishedAnimation_Explode ();
	}
}
