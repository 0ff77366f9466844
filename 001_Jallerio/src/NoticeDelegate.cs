/*
 * Forwards a messages-updated callback to reload the header's notice display.
 */
using UnityEngine;

public class NoticeDelegate : MonoBehaviour
{
    public void onUpdateMessages ()
    {
        GameMaster.Header.Notice.ReloadNotice ();
    }
}
