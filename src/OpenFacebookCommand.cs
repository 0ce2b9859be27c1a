/*
 * Button command whose press handler only calls the base ButtonCommand handler.
 */
using UnityEngine;

public class OpenFacebookCommand : ButtonCommand 
{
    void Start()
    {
    }

    protected override void HandlePressed(Button button)
    {
        base.HandlePressed(button);
    }
}
