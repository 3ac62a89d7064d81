/*
 * Sizes the outer shield the same way the inner shield is sized: radius is local scale x times the
 * collider radius, and AnimateToRadius eases toward a target scale. Here the stepping happens in
 * FixedUpdate. On arrival, the trace receives the shield's local scale unchanged.
 */
using UnityEngine;

public class ShieldOuter : MonoBehaviour
{

    private bool _animateMode = false;
    private Vector3 _targetLocalScale;
    private GameObject _goShieldTrace;

    private Vector3 _initialLocalScale = Vector3.one;
    private Vector3 _initialTraceLocalScale = Vector3.one;
    private float _initialRadius = 0;


    private float _lerpControll;
    private float _diffLimit = 0.01f;
    private float _ballShrinkingDuration = 3.0f;


    // Use this for initialization
    private void Start ()
    {
        _animateMode = false;
        _targetLocalScale = transform.localScale;
        _goShieldTrace = GameObject.FindGameObjectWithTag ("ShieldOuterTrace");

        _initialLocalScale = transform.localScale;
        _initialTraceLocalScale = _goShieldTrace.transform.localScale;
        _initialRadius = transform.localScale.x * GetComponent<CircleCollider2D> ().radius;
    }
    
    // Update is called once per frame
    private void FixedUpdate ()
    {
        if (_animateMode)
        {
            // In FixedUpdate, Time.deltaTime returns the fixed timestep; at Unity's default 0.02
            // s, the factor grows by about 0.0067 per step and reaches 1 within 150 steps.
            _lerpControll += Time.deltaTime / _ballShrinkingDuration;
            transform.localScale = Vector3.Lerp (transform.localScale, _targetLocalScale, _lerpControll);
            if (Mathf.Abs(transform.localScale.x - _targetLocalScale.x) < _diffLimit)
            {
                transform.localScale = _targetLocalScale;
                _goShieldTrace.transform.localScale = transform.localScale;
                _animateMode = false;
            }
        }
    }

    public void AnimateToRadius(float newRadius)
    {
        _targetLocalScale = new Vector3 (newRadius / GetComponent<CircleCollider2D> ().radius, newRadius / GetComponent<CircleCollider2D> ().radius, 1.0f);
        _lerpControll = 0;
        _animateMode = true;

    }

    public void InitRadius()
    {
        transform.localScale = _initialLocalScale;
    }

    public void InitTraceRadius()
    {
        _goShieldTrace.transform.localScale = _initialTraceLocalScale;
    }

    public bool IsAnimating()
    {
        return _animateMode;
    }

    public float GetInitialLocalScale()
    {
        return _initialLocalScale.x;
    }

    /// <summary>
    /// Computed once in Start from the starting scale, and nothing shown here changes it
    /// afterwards.
    /// </summary>
    public float GetInitialRadius()
    {
        return _initialRadius;
    }

    public float GetRadius()
    {
        return transform.localScale.x * GetComponent<CircleCollider2D> ().radius;
    }
}
