/*
 * When isDebugging is set, draws AudioRecorder's recording flag in a top-left box; DEBUG logs a
 * message.
 */
using UnityEngine;
using Assets.Scripts.Karaoke;

public class DebugGUI : MonoBehaviour
{
    [SerializeField]
    bool isDebugging = false;

    static bool debugBool = false;

    public void DEBUG(string pMsg)
    {
        Debug.Log(pMsg);
    }

    void OnGUI()
    {
        if (isDebugging)
        {
            GUI.Box(new Rect(0, 0, 100, 50), AudioRecorder.Instance.isRecording.ToString());
        }
    }
}
