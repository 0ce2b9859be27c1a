/*
 * Builds a row of clickable indicator switches for a SlideList, one per added element, centred on
 * this object, with the next and previous buttons placed just outside the row. It listens to the
 * list's add, focus and clear events. Adding an element instantiates an indicator and lays out the
 * row again. A focus change lights the matching indicator and hides the arrow at either end of the
 * row. Clearing the list destroys every indicator. Clicking an indicator or an arrow moves the
 * list, so an element and its indicator must share the same index in their lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementIndicator : MonoBehaviour
{
    public SlideList slideList;
    public SwitchButton indicatorModel;
    public Button buttonNext;
    public Button buttonPrevius;

    /// <summary>
    /// Entries stay index-aligned with slideList.elements, and an entry can be null when
    /// indicatorModel is unset, which is why every loop checks for null.
    /// </summary>
    List<SwitchButton> indicators = new List<SwitchButton>();
    SwitchButton currentIndicator;

    /// <summary>
    /// Width of the last instantiated indicator's collider bounds, used as the spacing unit for all
    /// indicators.
    /// </summary>
    float indicatorSize;
    float separation = .1f;
    float buttonsSeparation = 1f;


    // ============
    // FUNCTIONS:
    // ============


    void Awake()
    {
        slideList.ElementAdded += HandleSlideListElementAdded;
        slideList.FocusChange += HandleSlideListFocusChange;
        slideList.ListCleared += HandleSlideListListCleared;
        if (buttonNext)
        {
            buttonNext.ButtonUp += HandleButtonNextButtonPressed;
        }
        if (buttonPrevius)
        {
            buttonPrevius.ButtonUp += HandleButtonPreviusButtonPressed;
        }
    }

    private void HandleButtonPreviusButtonPressed(Button button)
    {
        slideList.SwitchToElementByOne(-1);
    }

    public void Onclick()
    {
        slideList.SwitchToElementByOne(1);
    }

    private void HandleButtonNextButtonPressed(Button button)
    {
        slideList.SwitchToElementByOne(1);
    }

    // Handle the change focus
    private void HandleSlideListFocusChange(ListElement listElement)
    {
        // In Rotation mode the method returns early, so the indicators and arrows are not updated.
        if (slideList.movementBounds == SlideList.ElementMovementBounds.Rotation)
        {
            return;
        }

        int elementIndex = slideList.elements.IndexOf(listElement);

        // Skips elements that have no indicator yet, and skips the -1 that IndexOf returns for an
        // unknown element.
        if (elementIndex >= indicators.Count || elementIndex < 0 || indicators.Count <= 0)
        {
            return;
        }

        if (currentIndicator != null)
            currentIndicator.SetStateWithoutEvent(false);

        currentIndicator = indicators[elementIndex];
        if (currentIndicator != null)
            currentIndicator.SetStateWithoutEvent(true);

        // Disabling the buttons on the begining and the end
        if (elementIndex == 0)
        {
            if (buttonPrevius)
            {
                buttonPrevius.gameObject.SetActive(false);
            }
        }
        // Enable everything on the middle
        else
        {
            if (buttonPrevius && !buttonPrevius.gameObject.activeInHierarchy)
            {
                buttonPrevius.gameObject.SetActive(true);
            }
        }
        // With a single indicator, index 0 is both first and last, so both arrows end up hidden.
        if (elementIndex == indicators.Count - 1)
        {
            if (buttonNext)
            {
                buttonNext.gameObject.SetActive(false);
            }
        }
        // Enable everything on the middle
        else
        {
            if (buttonNext && !buttonNext.gameObject.activeInHierarchy)
            {
                buttonNext.gameObject.SetActive(true);
            }
        }
    }

    void HandleSlideListElementAdded(ListElement element)
    {
        CreateIndicator();
        // The first add leaves one indicator, so the indicators and arrows are hidden; the second
        // add shows them all.
        if (indicators.Count < 2)
            SetIndicatorVisibility(false);
        else
            SetIndicatorVisibility(true);
        // Refreshes the highlight and arrows for the list's current element, taken as an absolute
        // index, after each add.
        HandleSlideListFocusChange(slideList.elements[Mathf.Abs(slideList.CalculateCurrentElement())]);
    }

    void SetIndicatorVisibility(bool state)
    {
        foreach (var item in indicators)
        {
            if (item != null)
            {
                item.gameObject.SetActive(state);
            }
        }

        if (buttonNext)
        {
            buttonNext.gameObject.SetActive(state);
        }
        if (buttonPrevius)
        {
            buttonPrevius.gameObject.SetActive(state);
        }
    }

    void HandleSlideListListCleared()
    {
        foreach (var item in indicators)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        indicators.Clear();
    }

    void CreateIndicator()
    {
        SwitchButton indicator = null;

        if (indicatorModel != null)
        {
            indicator = Instantiate(indicatorModel);
            indicator.transform.parent = transform;

            // All indicators should have same layer as parent
            indicator.gameObject.layer = gameObject.layer;

            // The indicator model must have a Collider, since its bounds set the spacing.
            Vector3 size = indicator.GetComponent<Collider>().bounds.size;
            indicatorSize = size.x;

            indicator.ButtonUp += HandleButtonPressed;
        }

        // A null is still added when there is no model, so indices keep matching the list's
        // elements.
        indicators.Add(indicator);
        PlaceIndicators();
    }

    void PlaceIndicators()
    {
        // Define the starting position
        if (indicatorModel != null)
        {
            Vector3 basePosition = Vector3.zero;
            // With a size of 1, a separation of .1 and 3 indicators, the base x is -1.65 and the
            // centres fall at -1.15, -0.05 and 1.05.
            basePosition.x = -(indicators.Count) / 2f * (indicatorSize + separation);

            for (int i = 0; i < indicators.Count; i++)
            {
                indicators[i].transform.localPosition =
                    basePosition +
                    indicatorSize / 2f * Vector3.right +
                    Vector3.right * i * (indicatorSize + separation);
            }
            PlaceButtons(basePosition);
        }
    }

    void PlaceButtons(Vector3 basePosition)
    {
        PlaceButton(buttonNext, 1, basePosition);
        PlaceButton(buttonPrevius, -1, basePosition);
    }

    // Place the button beside the indicators
    void PlaceButton(Button button, int direction, Vector3 basePosition)
    {
        if (!button)
        {
            return;
        }

        // The base x is the row's left edge; multiplying by -direction mirrors it to +1.65 for
        // next and keeps -1.65 for previous, and the button is then pushed outward by its half
        // width plus buttonsSeparation.
        basePosition.x *= -direction;

        bool enableObject = false;

        // Activate object if is turned off
        if (!button.gameObject.activeInHierarchy)
        {
            button.gameObject.SetActive(true);
            enableObject = true;
        }

        Bounds buttonBounds = ParkingGame.Util.CalculateObjectBounds(button.gameObject);
        button.transform.localPosition = basePosition + Vector3.right * direction * (buttonBounds.extents.x + buttonsSeparation);

        // Disable if need
        if (enableObject)
        {
            button.gameObject.SetActive(false);
        }
    }

    void HandleButtonPressed(Button button)
    {
        // Casts the button to SwitchButton; if the cast fails, IndexOf returns -1 and that -1 is
        // passed to SetCurrentElement.
        slideList.SetCurrentElement(indicators.IndexOf(button as SwitchButton));
    }
}
