/*
 * Streams a UnityWebRequest download into a byte buffer, writing each chunk at StartPos. The
 * buffer comes from the DownloadBuffer setter, or ReceiveContentLength allocates it at the
 * reported length. On completion, a buffer shorter than 10 bytes is read as a text file size and
 * stored in FileSize. A longer buffer is loaded as an AssetBundle, but only once the write
 * position equals FileSize. ReceiveContentLength also flags a known DownloadKey as a first
 * download in AssetBundleManager when the response is longer than 10 bytes.
 */
using UnityEngine;
using UnityEngine.Networking;
using AssetBundles;
using static GALMEZA.Patterns.Base;

public class BufferingDownloadHandler : DownloadHandlerScript
{
	#region Private properties
	private byte[] _buffer;
	private ulong _startPos;
	#endregion

	#region Getter, Setter
	public byte[] DownloadBuffer {
		get {
			return this._buffer;
		}
		set {
			this._buffer = value;
		}
	}

    public ulong StartPos {
        get {
            return _startPos;
        }
        set {
            _startPos = value;
        }
    }

    public AssetBundle DownloadedAssetBundle { get; set; }
    public int ContentLength { get; private set; }
    public string DownloadKey { get; set; }


    public bool FileSizeReceived { get; set; }
    public int FileSize { get; set; }
    public int TotalDownloadedBytes { get; set; }
	#endregion

	#region Unity
	public BufferingDownloadHandler() : base()
	{
	}

	public BufferingDownloadHandler(byte[] buffer) : base(buffer)
	{
	}
	#endregion

    #region DownloadHandlerScript
    /// <summary>
    /// Returns null, so the received bytes are only reachable through DownloadBuffer or
    /// DownloadedAssetBundle.
    /// </summary>
    protected override byte[] GetData() {
        return null;
    }

    protected override bool ReceiveData(byte[] downloadedBytes, int dataLength) {
        if (downloadedBytes == null || downloadedBytes.Length < 1) {
            return false;
        }

        // The buffer must have room for _startPos + dataLength, or BlockCopy throws. For example,
        // chunks of 4096 and 1000 bytes leave _startPos at 5096.
        System.Buffer.BlockCopy(downloadedBytes, 0, _buffer, (int) _startPos, dataLength);
        _startPos += (ulong) dataLength;
        TotalDownloadedBytes += dataLength;
        return true;
    }

    protected override void CompleteContent() {
        Debug.Log("###### Download Complete! " + DownloadKey);


        // A reply of bytes '5','2','4','2','8','8' becomes "524288", and FileSize becomes 524288.
        // Convert.ToInt32 throws if the text is not a number.
        if (_buffer.Length < 10) {

            string content = string.Empty;
            foreach (byte item in _buffer) {
                char symbol = System.Convert.ToChar(item);
                content += symbol;
            }

            Debug.Log("File Size got : " + content);
            FileSize = System.Convert.ToInt32(content);
            FileSizeReceived = true;
            return;
        }
        
        // _startPos counts any starting offset plus every byte written, so a partial or oversized
        // download leaves DownloadedAssetBundle unset.
        if (_startPos != (ulong) FileSize) {
            return;
        }

        DownloadedAssetBundle = AssetBundle.LoadFromMemory(_buffer);
    }

    protected override void ReceiveContentLength(int contentLength) {
        Debug.Log("###### ReceiveContentLength : " + contentLength);
        ContentLength = contentLength;

        if (_buffer == null) {
            _buffer = new byte[contentLength];
            _startPos = 0;
        }

        if (DownloadKey!=null && AssetBundleManager.IsFirstDownload != null && contentLength >10 && AssetBundleManager.IsFirstDownload.ContainsKey(DownloadKey))
            AssetBundleManager.IsFirstDownload[DownloadKey] = true;
        
    }
    #endregion
}
