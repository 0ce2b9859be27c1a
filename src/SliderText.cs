/*
 * Shows the value of the Slider on this object or a parent in this object's Text. It refreshes in
 * Awake and on every change of the slider's value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderText : MonoBehaviour {

	Slider mySlider;
	Text myText;

	void Awake() {
		mySlider = GetComponentInParent<Slider> ();
        if (mySlider != null)
        {
            mySlider.onValueChanged.AddListener(value => OnSliderValueChanged(value));
        }
		myText = GetComponent<Text> ();
		UpdateTex ();
	}

	public void UpdateTex() {
		if (mySlider != null && myText != null)
			myText.text = mySlider.value.ToString ();
	}

    void OnSliderValueChanged(float value)
    {
        UpdateTex();
    }
}
