/*
 * Sizes the inner shield through its transform scale, where radius means local scale x times the
 * CircleCollider2D radius. AnimateToRadius sets a target scale that Update eases toward; on
 * arrival, the trace object found by tag in Start is scaled to the same radius. InitRadius and
 * InitTraceRadius restore defaults that Start captures and SetDefaultRadius replaces.
 */
using UnityEngine;

public class ShieldInner : MonoBehaviour
{
    private bool _animateMode = false;
    private Vector3 _targetLocalScale;

    private GameObject _goShieldTrace;
    private Vector3 _initialLocalScale;
    private Vector3 _initialTraceLocalScale;

    private float _lerpControll ;
    private float _diffLimit = 0.01f;
    private float _ballGrowingDuration = 3.0f;

	// Use this for initialization
	private void Start ()
    {
        _animateMode = false;
        _targetLocalScale = transform.localScale;
        _initialLocalScale = transform.localScale;
        _goShieldTrace = GameObject.FindGameObjectWithTag ("ShieldInnerTrace");
        _initialTraceLocalScale = _goShieldTrace.transform.localScale;
	}
	
	// Update is called once per frame
	private void Update ()
    {
        if (_animateMode)
        {
            // The factor grows by deltaTime/3 each frame and is applied to the current scale, not
            // the starting one, so the motion slows near the target. At 60 fps the first step is
            // about 0.0056, and the factor reaches 1, where Lerp returns the target exactly,
            // within 3 s.
            _lerpControll += Time.deltaTime / _ballGrowingDuration;
            transform.localScale = Vector3.Lerp (transform.localScale, _targetLocalScale, _lerpControll);
            // Only x is compared; AnimateToRadius gives x and y the same target.
            if (Mathf.Abs(transform.localScale.x - _targetLocalScale.x) < _diffLimit)
            {
                transform.localScale = _targetLocalScale;
                SetTraceRadius (GetRadius ());
                _animateMode = false;
            }
        }
	}

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Bullet")
        {
           
        }   
    }

    public void AnimateToRadius(float newRadius)
    {
        // Scale is the wanted radius divided by the collider radius; for example, collider radius
        // 0.5 and newRadius 1.5 give scale 3.
        _targetLocalScale = new Vector3 (newRadius / GetComponent<CircleCollider2D> ().radius, newRadius / GetComponent<CircleCollider2D> ().radius, 1.0f);
        _lerpControll = 0;
        _animateMode = true;

    }

    public void InitRadius()
    {
        transform.localScale = _initialLocalScale;
    }

    public void SetDefaultRadius(float newRadius)
    {
        // Only stores defaults, and nothing changes on screen until InitRadius or InitTraceRadius.
        // Each scale uses its own collider, so both objects reach the same world radius. This
        // needs Start to have found the trace.
        _initialLocalScale = new Vector3 (newRadius / GetComponent<CircleCollider2D> ().radius, newRadius / GetComponent<CircleCollider2D> ().radius, 1.0f);
        _initialTraceLocalScale = new Vector3 (newRadius / _goShieldTrace.GetComponent<CircleCollider2D> ().radius, newRadius / _goShieldTrace.GetComponent<CircleCollider2D> ().radius, 1.0f);
    }

    public void InitTraceRadius()
    {
        _goShieldTrace.transform.localScale = _initialTraceLocalScale;
    }

    private void SetTraceRadius(float newRadius)
    {
        _goShieldTrace.transform.localScale = new Vector3 (newRadius / _goShieldTrace.GetComponent<CircleCollider2D> ().radius, newRadius / _goShieldTrace.GetComponent<CircleCollider2D> ().radius, 1);
    }

    public bool IsAnimating()
    {
        return _animateMode;
    }

    public float GetInitialLocalScale()
    {
        return _initialLocalScale.x;
    }

    public float GetInitialRadius()
    {
        return _initialLocalScale.x * GetComponent<CircleCollider2D> ().radius;
    }

    public float GetRadius()
    {
        return transform.localScale.x * GetComponent<CircleCollider2D> ().radius;
    }
}
