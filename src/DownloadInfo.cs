/// <summary>
/// Holds one download's URL, URI, size, file path, md5 value and three status strings; every string
/// field starts empty.
/// </summary>
public class DownloadInfo
{
    public string url = string.Empty;
    public string uri = string.Empty;
    public long contentSize;
    public string filePath = string.Empty;
    public string md5 = string.Empty;
    public string onDownSuccessStr = string.Empty;
    public string onDowningStr = string.Empty;
    public string onDownErrorStr = string.Empty;
    public DownloadInfo() {}
}
