/*
 * Drives a car's turn-signal and headlight visuals every frame. A triangle wave in _time runs from
 * 0 to 1 and back, pausing 0.1 s at each end. The wave sets the blinker materials' color and
 * intensity and the blinker flares' brightness. Which sides blink is read from Car only when the
 * wave returns to 0, so a change of signal waits for the current blink to end. All flare
 * brightness is multiplied by a factor derived from the car camera's distance. Headlight flares
 * ease toward half of the car's FrontLights value.
 */
using UnityEngine;

public class CarLights : MonoBehaviour
{
    public Material materialLeft;
    public Material materialRight;

    Car _car;

    bool _leftOn;
    bool _rightOn;

    int colorId;
    int intensityId;

    public LensFlare[] leftFlares;
    /// <summary>
    /// Read from the first left flare in Awake and used as full brightness for every left flare;
    /// the right and front maxima work the same way.
    /// </summary>
    float _maxLeftFlareIntensity;

    public LensFlare[] rightFlares;
    float _maxRightFlareIntensity;

    public LensFlare[] frontFlares;
    float _maxFrontFlareIntensity;

    float _time = 0;
    float _timeDir = 1;

    float _timeOffset = 0;

    void Awake()
    {
        _car = GetComponent<Car>();

        colorId = Shader.PropertyToID("_Color");
        intensityId = Shader.PropertyToID("_Intensity");

        materialLeft.SetColor(colorId, Color.white);
        materialLeft.SetFloat("_Intensity", 0);

        materialRight.SetColor(colorId, Color.white);
        materialRight.SetFloat("_Intensity", 0);

        // Only element 0 sets each maximum; with a null or empty array the maximum stays 0.
        if(leftFlares != null && leftFlares.Length > 0)
        {
            _maxLeftFlareIntensity = leftFlares[0].brightness;
        }

        if(rightFlares != null && rightFlares.Length > 0)
        {
            _maxRightFlareIntensity = rightFlares[0].brightness;
        }

        if (frontFlares != null && frontFlares.Length > 0)
        {
            _maxFrontFlareIntensity = frontFlares[0].brightness;
        }
    }

    float _targetFrontMod = 0;
    float _targetFrontVelo;
    void Update()
    {
        if(_timeOffset > 0)
        {
            _timeOffset -= Time.deltaTime;
            return;
        }

        // The factor 2 makes each half of the wave last 0.5 s; e.g. a deltaTime of 0.02 moves
        // _time by 0.04.
        _time += Time.deltaTime * 2 * _timeDir;
        if (_timeDir == 1 && _time >= 1)
        {
            _time = 1;
            _timeDir = -1;

            _timeOffset = 0.1f;
        }
        else if (_timeDir == -1 && _time <= 0)
        {
            _time = 0;
            _timeDir = 1;

            // Blinker sides are latched only here, at the dark end of the cycle, so a blink
            // already under way always completes.
            _leftOn = _car.LeftBlinkers;
            _rightOn = _car.RightBlinkers;

            _timeOffset = 0.1f;
        }

        Color c = Color.Lerp(Color.white, Color.yellow, _time);

        float leftFlIntensity = 0;
        float rightFlIntensity = 0;

        // Flare brightness below is multiplied by this camera-distance factor, computed by
        // TrafficUtils.Range over the bounds 5, 60, 0 and 1.
        float distMod = 1f - ParkingGame.Traffic_v2.TrafficUtils.Range(5, 60, 0, 1, ParkingGame.Cameras.CameraSettingsManager.Instance.CarCamera.distance);

        // A side that is off keeps its material's last values, but its flares are forced to 0 in
        // the loops below.
        if (_leftOn)
        {
            materialLeft.SetColor(colorId, c);
            materialLeft.SetFloat(intensityId, _time);
            leftFlIntensity = Mathf.Lerp(0, _maxLeftFlareIntensity, _time) * distMod;
        }

        if (_rightOn)
        {
            materialRight.SetColor(colorId, c);
            materialRight.SetFloat(intensityId, _time);
            rightFlIntensity = Mathf.Lerp(0, _maxRightFlareIntensity, _time) * distMod;
        }

        for (int i = 0; i < leftFlares.Length; i++)
        {
            leftFlares[i].brightness = leftFlIntensity;
        }

        for (int i = 0; i < rightFlares.Length; i++)
        {
            rightFlares[i].brightness = rightFlIntensity;
        }

        // SmoothDamp with a 0.1 s smoothing time eases the headlight factor toward 0.5 ×
        // FrontLights instead of jumping to it.
        _targetFrontMod = Mathf.SmoothDamp(_targetFrontMod, 0.5f * _car.FrontLights, ref _targetFrontVelo , 0.1f );
        for (int i = 0; i < frontFlares.Length; i++)
        {
            frontFlares[i].brightness = _maxFrontFlareIntensity * distMod * _targetFrontMod;
        }
    }
}
