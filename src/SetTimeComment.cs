/*
 * When the game finishes, writes to the label the text ConditionalText picks for elapsed plus
 * penalty time. The Label property falls back to a Label component on this GameObject.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class SetTimeComment : MonoBehaviour {
    private ConditionalText conditionalText;
    public Label label;

    private Label Label
    {
        get
        {
            if (label == null)
            {
                label = GetComponent<Label>();
            }

            return label;
        }
    }

    void Start()
    {
        conditionalText = GetComponent<ConditionalText>();
        // Requires GameManager.Instance to exist at Start.
        GameManager.Instance.GameFinished += HandleGameFinished;
    }

    void HandleGameFinished()
    {
        // For example, elapsed 42.5 plus penalty 5 passes 47.5 to GetText.
        Label.Text = conditionalText.GetText(GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime);
    }
}
