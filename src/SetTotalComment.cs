/*
 * When GameManager raises GameFinished, fills a Label with the TotalComments text chosen for the
 * final score and the star count. If no label was assigned, the Label property falls back to a
 * Label on the same object.
 */
using ParkingGame.Gameplay;
using UnityEngine;

public class SetTotalComment : MonoBehaviour
{

	private TotalComments conditionalText;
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
		conditionalText = GetComponent<TotalComments>();
		GameManager.Instance.GameFinished += HandleGameFinished;

	}

	private void HandleGameFinished()
	{
		Label.Text =
			conditionalText.GetText(GameManager.Instance.Score.finalScore, GameManager.Instance.Score.StarCount);
	}
}
