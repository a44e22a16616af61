/*
 * Sets GameController.isNGGamepadConnected to true only when called with the text "true",
 * otherwise to false, and logs the value.
 */
using UnityEngine;


class NewGamepadController : CDaemon<NewGamepadController> {
    void OnNewGamepadConnected(string connected) {
        GameController.isNGGamepadConnected = (connected == "true");
        Debug.Log("NewGamepad connected : " + connected);
    }
}
