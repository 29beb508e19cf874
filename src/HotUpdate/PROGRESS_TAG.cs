/*
 * Stages a hot update reports; HotUpdater enters the game on UpdateOk.
 */
namespace HotUpdate
{
    public enum PROGRESS_TAG
    {
        CheckVersioning,
        UpdateListing,
        UpdatePregress,
        UpdateOk,
        NotNetwork,
        UploadLua,
        ReInstall
    }
}
