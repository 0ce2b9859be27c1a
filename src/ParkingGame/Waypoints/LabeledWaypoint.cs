/*
 * Shows one of three fixed labels on a waypoint and fades the label together with the waypoint's
 * visual. The label is chosen in Start from message, and its scale is inverted against the
 * waypoint's scale. The message choice is saved and loaded with the element parameters.
 */
using UnityEngine;

namespace ParkingGame.Waypoints
{
    public class LabeledWaypoint : Waypoint
    {
        public enum Message { Message1, Message2, Message3 };

        public Message message;
        public exSpriteFont font;

        protected override void Start()
        {
            base.Start();

            switch (this.message)
            {
                case Message.Message1:
                    this.font.text = "Msg 1";
                    break;
                case Message.Message2:
                    this.font.text = "Msg 2";
                    break;
                case Message.Message3:
                    this.font.text = "Msg 3";
                    break;
            }

			// Cancels the parent's scale so the label keeps its own size. For example, a waypoint
			// with a localScale.x of 2 gives the font an x scale of 0.5.
			font.transform.localScale = new Vector3(1 / transform.localScale.x,1 / transform.localScale.y,1 / transform.localScale.z);
        }
        
        public override void VisitWaypoint()
        {
            base.VisitWaypoint();
			
        }

        public override void SetActive(float visibility)
        {
            // After the base visual update, the alpha of both font gradient colours is set to
            // visibility. The font object is deactivated at 0 and reactivated at any other value.
            base.SetActive(visibility);

            Color color = font.topColor;
            color.a = visibility;
            font.topColor = color;

            color = font.botColor;
            color.a = visibility;
            font.botColor = color;

            if (visibility == 0.0f)
            {
                this.font.gameObject.SetActive(false);
            }
            else if (this.font.gameObject.activeInHierarchy == false)
            {
                this.font.gameObject.SetActive(true);
            }
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();

            this.elementParameters["message"] = this.message;
        }

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();

            // Expects a "message" entry, as written by ElementParametersSaving.
            this.message = (Message) this.elementParameters["message"];
        }
    }
}
