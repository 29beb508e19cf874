using UnityEngine;

namespace HotUpdate
{
    /// <summary>
    /// Sits on the hot-update object that CsStart names: activating it runs the update, and the game
    /// is entered once the update is done.
    /// </summary>
    public class HotUpdater : MonoBehaviour
    {
        void OnEnable()
        {
            UpdateMgr.Instance.startUpdate((tag, figures) =>
            {
                XDebug.Log("hot update: " + tag + (figures == null ? "" : " " + string.Join("/", figures)));
            }, (tag) =>
            {
                XDebug.Log("hot update: " + tag);
                if (tag == PROGRESS_TAG.UpdateOk)
                {
                    CsMain.Instance.enterGame();
                }
            });
        }
    }
}
