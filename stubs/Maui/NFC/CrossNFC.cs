// Stand-in for Plugin.NFC: while the app listens, a tag tapped by whoever runs the app
// (through Qualavo.Stubs.Maui.DeviceState) raises OnMessageReceived with the tag's text record.
namespace Plugin.NFC;

public class NFCNdefRecord
{
    public string? Message { get; set; }
}

public interface ITagInfo
{
    NFCNdefRecord[] Records { get; }
}

public delegate void NdefMessageReceivedEventHandler(ITagInfo tagInfo);

public interface INFC
{
    bool IsListening { get; }
    event NdefMessageReceivedEventHandler OnMessageReceived;
    void StartListening();
    void StopListening();
}

public static class CrossNFC
{
    public static INFC Current { get; } = new NFCImplementation();
}

class TagInfo(NFCNdefRecord[] records) : ITagInfo
{
    public NFCNdefRecord[] Records { get; } = records;
}

class NFCImplementation : INFC
{
    public bool IsListening { get; private set; }

    public event NdefMessageReceivedEventHandler? OnMessageReceived;

    public void StartListening()
    {
        IsListening = true;
        Qualavo.Stubs.Maui.DeviceState.OnChanged();
    }

    public void StopListening()
    {
        IsListening = false;
        Qualavo.Stubs.Maui.DeviceState.OnChanged();
    }

    internal bool Read(string message)
    {
        if (!IsListening)
            return false;
        // Each read gives one record with only Message set, while Plugin.NFC builds its records
        // from the tag's NDEF data, with payload and type.
        OnMessageReceived?.Invoke(new TagInfo([new NFCNdefRecord { Message = message }]));
        return true;
    }
}
