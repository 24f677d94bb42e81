/*
 * Scales the render resolution to keep the frame rate inside a band. A frame counter reports fps,
 * and when auto mode is on and the fps falls outside the band, the width steps by a tenth. The
 * screen is then resized with the height kept in proportion. A slider can also set the width, and
 * the = and - keys nudge the stored value.
 */
using UnityEngine;
using GALMEZA.Reusable;
using GALMEZA.Reusable.SceneLoader;
using UnityEngine.UI;

public class ResolutionManager : SingletonMonoBehaviour<ResolutionManager>
{
	public RangedFloatValue _width = new RangedFloatValue( 860, 1, 1);
	[SerializeField] int _defaultHeight = 0;
	[SerializeField] int _defaultWidth = 0;

	public RangedFloat _limits = new RangedFloat( 33, 59 );
	float _changeStep = 0.1f;
	float _updateInterval = 0;
	const float STABLE_FPS = 33;
	public static bool IsAutoEnabled = false;
	void Start()
	{
		// Replaces the inspector value so that the range follows the device's width at startup.
		this._width = new RangedFloatValue( 640, Screen.width, Screen.width );
		_defaultWidth = Screen.width;
		_defaultHeight = Screen.height;
	}

	void Update()
	{
		if( Input.GetKey( KeyCode.Equals ) )
			_width.CurrentValue += Time.deltaTime;

		if( Input.GetKey( KeyCode.Minus ) )
			_width.CurrentValue -= Time.deltaTime;
	}

	void OnValidate()
	{
		UpdateResolution();
	}

	void OnEnable()
	{
		AutoSingletonMonoBehaviour<FramesCounterManager>.Instance.GetCouner( 3 ).OnChange += OnMeasureFps;
	}

	void OnDisable()
	{
		AutoSingletonMonoBehaviour<FramesCounterManager>.Instance.GetCouner( 3 ).OnChange -= OnMeasureFps;
	}

	void OnMeasureFps( int fps )
	{
		if( IsAutoEnabled == false )
			return;

		if( _limits.RangeContains( fps ) )
			return;

		if( SceneLoader.IsActive )
			return;

		// Grows the width by 10% when Percents is positive and shrinks it otherwise, so 1000
		// becomes 1100 or 900.
		this._width.CurrentValue *= 1 + (_changeStep * ( _limits.Percents( fps ) > 0 ? 1 : -1 ));


		if( this._width.CurrentValue != _width.MinValue )
			UpdateResolution();
	}

	void UpdateResolution()
	{
		// Height follows the width's share of MaxValue: a width of 960 out of 1920, with a default
		// height of 1080, gives 540.
		Screen.SetResolution( (int)this._width.CurrentValue, (int)( this._width.CurrentValue / this._width.MaxValue * _defaultHeight ), false );
	}

	public void UpdateResolution( Slider slider )
	{
		slider.maxValue = _width.MaxValue;
		slider.minValue = _width.MinValue;
		_width.CurrentValue = slider.value;

		UpdateResolution();
	}
}
