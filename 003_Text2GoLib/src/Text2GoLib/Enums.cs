/*
 * The states, sources and commands that the parts pass to each other: the server's state in
 * Text2GoStatus, the makers of trial voices, the commands sent to the browser helper, and the
 * sources under which EventLogUtilities writes its entries.
 */
namespace Text2GoLib
{
    public enum Text2GoState
    {
        None,
        Idle,
        Connecting,
        Disabled,
        ExportDisabled,
        RegistrationInvalid,
        ConvertingText,
        ConvertingAudio,
        ExtractingEBook,
        DownloadingRes,
        PreparingRes
    }

    public enum TrialVoiceManufacturer
    {
        All,
        RealSpeak,
        IVONA
    }

    public enum ExplorerCommand
    {
        AddText,
        Text2Go,
        CheckPronunciation,
        SpeakSelected
    }

    public enum EventLogSource
    {
        Text2Go,
        QuadaRen,
        SV,
        GENERAL,
        Core,
        Client,
        Server,
        ServerService,
        AudioAndDataService,
        EvraVexEventLog,
        TEXT2GOSERVER,
        TTS_SERVER,
        Text2GoClient,
        pausetohome
    }
}
