/*
 * Global hint count. Every assignment raises StartCountdown below 5 and StopCountdown otherwise:
 * setting 4 starts the countdown, and 5 stops it.
 */
using UnityEngine;

public class PlayerHintPoints
{
    private static int playerHintPointsNumber;
    public static int PlayerHintPointsNumber {
        get {
            return playerHintPointsNumber;
        }
        set {
            playerHintPointsNumber = value;
            if(playerHintPointsNumber < 5) {
                EventManager.TriggerEvent(GameEventString.StartCountdown);
            } else {
                EventManager.TriggerEvent(GameEventString.StopCountdown);
            }
        }
    }
}
