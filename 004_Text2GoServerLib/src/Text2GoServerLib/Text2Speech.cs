/*
 * Speaks text asynchronously through the voice supplied by TextConverter and keeps at most one
 * queued text. A speak request that arrives while speaking replaces any earlier queued text, and
 * conversionComplete starts it once the current utterance ends. currentText is kept so that skip
 * requests can find paragraph boundaries relative to the current sentence position.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Timers;

using System.Runtime.CompilerServices;

using System.Windows.Forms;

using SpeechLib;

using Text2GoLib;
using Text2GoServerLib.TextTransform;
using QuickTime;

namespace Text2GoServerLib
{
public class Text2Speech : TextConverter
{
    private string  pendingText = null;
    private string  currentText = null;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Text2Speech() : base(false)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void doSpeak(string text, string filename)
    {
        try {
            // If we're still talking save this text for next speak
            if (IsSpeaking) {
                pendingText = text;
                return;
            }
            
            currentText = text;
            OnBegin();
            
            // Voice settings are applied before each utterance. The async flag makes Speak return
            // at once, and the XML flag makes SAPI interpret markup in the text.
            ConfigureVoice(Voice);

            // invoke the asynchronous speak then resume and return immediately
            Voice.Speak(text, SpeechVoiceSpeakFlags.SVSFlagsAsync | SpeechVoiceSpeakFlags.SVSFIsXML);
            Voice.Resume();
            
        } catch (Exception ex) {
            // On failure the conversion is reported as unsuccessful, and that report also starts
            // any queued text.
            EventLogUtilities.logException(EventLogSource.Server, ex);
            conversionComplete(0, false);
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void doSpeakMultiple(List<string> text, string filename, bool useSeparateFiles)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void conversionComplete(int voiceIndex, bool wasSuccessful)
    {
        // conversion is done
        this.setConversionResult(wasSuccessful);
        OnComplete();
        
        // see if we have pending text to speak
        if (!String.IsNullOrEmpty(pendingText)) {
            // pendingText is cleared before doSpeak is called, so the queued text is spoken only
            // once.
            string txt = pendingText;
            pendingText = null;
            doSpeak(txt, null);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void doSkip(SkipDirection direction)
    {
        // Skipping needs an active utterance and its text, because paragraph skips count sentences
        // within currentText starting from CurrentSentenceStartPos.
        if (!IsSpeaking || String.IsNullOrEmpty(currentText)) {
            return;
        }
        
        doResume();
        
        // After more than 2 seconds into the sentence, PrevSentence uses a count of 0 and
        // PrevParagraph passes 1. Within the first 2 seconds they use -1 and 2 instead.
        TimeSpan elapsed = DateTime.Now - CurrentSentenceStartTime;

        switch (direction) {
            case SkipDirection.NextSentence:  Voice.Skip(Strings.PayloadLoader.LoadDecryptedString(78010), 1);  break;
            
            case SkipDirection.NextParagraph:
                int sentencesToNextParagraph = StringUtilities.FindNextParagraph(currentText, CurrentSentenceStartPos);
                
                // When the count is zero or less, no skip is issued.
                if (sentencesToNextParagraph > 0) {
                    Voice.Skip(Strings.PayloadLoader.LoadDecryptedString(78030), sentencesToNextParagraph);
                }
                break;
            
            case SkipDirection.PrevSentence:  Voice.Skip(Strings.PayloadLoader.LoadDecryptedString(78050), elapsed.TotalSeconds > 2 ? 0 : -1);  break;
            
            case SkipDirection.PrevParagraph:
                int sentencesToPreviousParagraph = StringUtilities.FindPreviousParagraph(currentText, CurrentSentenceStartPos, elapsed.TotalSeconds > 2 ? 1 : 2);
                
                Voice.Skip(Strings.PayloadLoader.LoadDecryptedString(78070), sentencesToPreviousParagraph);
                break;
        }
        
        Voice.Volume = CurrentVolume;
    }
}

}
