/*
 * The base of the two speech converters: Text2Speech reads text aloud and Text2AudioFile renders
 * it into audio files. It owns the SAPI voices (one, or one per processor for rendering so that
 * phrases are spoken side by side), picks the voice a VoiceSettings names, and tracks the state
 * of the job: speaking, paused, the sentence being read and the result. Each voice's end of
 * stream becomes one conversionComplete call in the subclass; ends of streams left over from an
 * earlier or cancelled job are ignored. Cancelling purges every voice, and the job then ends once
 * with a failed result. The Text2Audio events tell the server when a job begins, progresses,
 * pauses, resumes and completes.
 */
using System;
using System.Collections.Generic;
using SpeechLib;
using Text2GoLib;

namespace Text2GoServerLib
{
    public abstract class TextConverter
    {
        private readonly bool mIsFileConverter;
        private readonly SpVoice mVoice;
        private readonly List<SpVoice> mVoiceList = new List<SpVoice>();
        /// <summary>
        /// For each voice, the first stream number of the current job.
        /// </summary>
        private readonly List<int> mFirstStreamOfJob = new List<int>();
        private readonly List<SpObjectToken> mTokens = new List<SpObjectToken>();
        private readonly bool mWasInitialiseSuccessful;
        private VoiceSettings mVoiceSettings = new VoiceSettings();
        private volatile bool mIsSpeaking;
        private volatile bool mIsPaused;
        private volatile bool mConversionResult;
        private volatile bool mCancelPending;
        private int mSentenceStartPos;
        private DateTime mSentenceStartTime = DateTime.Now;

        public event EventHandler Text2AudioBegin;
        public event EventHandler Text2AudioComplete;
        public event EventHandler Text2AudioPause;
        public event EventHandler Text2AudioResume;
        public event EventHandler Text2AudioProgressChanged;

        /// <param name="isFileConverter">True to render into files, false to read aloud.</param>
        protected TextConverter(bool isFileConverter)
        {
            mIsFileConverter = isFileConverter;
            try
            {
                mVoice = createVoice();
                foreach (SpObjectToken token in mVoice.GetVoices("", ""))
                    mTokens.Add(token);
                mWasInitialiseSuccessful = mTokens.Count > 0;
            }
            catch (Exception ex)
            {
                EventLogUtilities.logException(EventLogSource.TTS_SERVER, ex);
            }
        }

        #region Public members

        public bool WasInitialiseSuccessful
        {
            get { return mWasInitialiseSuccessful; }
        }

        public bool IsSpeaking
        {
            get { return mIsSpeaking; }
        }

        public bool IsPaused
        {
            get { return mIsPaused; }
        }

        public bool ConversionResult
        {
            get { return mConversionResult; }
        }

        public List<string> VoiceNames
        {
            get { return mTokens.ConvertAll(delegate(SpObjectToken t) { return t.GetAttribute("Name"); }); }
        }

        public List<string> FriendlyVoiceNames
        {
            get { return VoiceNames.ConvertAll(delegate(string name) { return getFriendlyVoiceName(name); }); }
        }

        /// <summary>
        /// The attributes of an installed voice, or null for an unknown name.
        /// </summary>
        public VoiceAttributes getAttributesForVoice(string voiceName)
        {
            SpObjectToken token = findToken(voiceName);
            if (token == null)
                return null;
            VoiceAttributes attributes = new VoiceAttributes(voiceName);
            attributes.FriendlyName = getFriendlyVoiceName(voiceName);
            attributes.LanguageId = token.GetAttribute("Language");
            attributes.Vendor = token.GetAttribute("Vendor");
            attributes.Age = token.GetAttribute("Age");
            attributes.Gender = token.GetAttribute("Gender");
            return attributes;
        }

        /// <summary>
        /// The voice's description, or the name itself for an unknown voice.
        /// </summary>
        public string getFriendlyVoiceName(string voiceName)
        {
            SpObjectToken token = findToken(voiceName);
            return token != null ? token.GetDescription(0) : voiceName;
        }

        public void speak(VoiceSettings voiceSettings, string text, string filename)
        {
            mVoiceSettings = voiceSettings ?? new VoiceSettings();
            doSpeak(text, filename);
        }

        public void speak(VoiceSettings voiceSettings, List<string> text, string filename, bool useSeparateFiles)
        {
            mVoiceSettings = voiceSettings ?? new VoiceSettings();
            doSpeakMultiple(text, filename, useSeparateFiles);
        }

        /// <summary>
        /// Stops the job in progress; it completes with a failed result.
        /// </summary>
        public void cancel()
        {
            if (!mIsSpeaking)
                return;
            mCancelPending = true;
            foreach (SpVoice voice in mVoiceList)
                voice.Speak(String.Empty, SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
        }

        public void Pause()
        {
            if (!mIsSpeaking || mIsPaused)
                return;
            mVoice.Pause();
            mIsPaused = true;
            raise(Text2AudioPause);
        }

        public void Resume()
        {
            doResume();
        }

        public void Skip(SkipDirection direction)
        {
            if (mIsSpeaking)
                doSkip(direction);
        }

        #endregion

        #region Members for the converters

        protected abstract void doSpeak(string text, string filename);
        protected abstract void doSpeakMultiple(List<string> text, string filename, bool useSeparateFiles);

        /// <summary>
        /// Called once for each stream a voice finishes, and once with false when the job fails
        /// or is cancelled.
        /// </summary>
        protected abstract void conversionComplete(int voiceIndex, bool wasSuccessful);

        protected virtual void doSkip(SkipDirection direction)
        {
        }

        protected SpVoice Voice
        {
            get { return mVoice; }
        }

        protected List<SpVoice> VoiceList
        {
            get { return mVoiceList; }
        }

        /// <summary>
        /// Where the sentence being read starts in the text, and when it started.
        /// </summary>
        protected int CurrentSentenceStartPos
        {
            get { return mSentenceStartPos; }
        }

        protected DateTime CurrentSentenceStartTime
        {
            get { return mSentenceStartTime; }
        }

        /// <summary>
        /// The volume the voices speak at; the settings keep none, so it is full volume.
        /// </summary>
        protected int CurrentVolume
        {
            get { return 100; }
        }

        /// <summary>
        /// Gives the voice the one the current settings name (an unknown name keeps the voice it
        /// has) and the current volume.
        /// </summary>
        protected void ConfigureVoice(SpVoice voice)
        {
            SpObjectToken token = findToken(mVoiceSettings.Name);
            if (token != null)
                voice.Voice = token;
            voice.Volume = CurrentVolume;
        }

        /// <summary>
        /// Makes sure there is one voice per processor when rendering, and configures them all.
        /// </summary>
        protected void ConfigureVoices()
        {
            int wanted = mIsFileConverter ? Math.Max(1, Environment.ProcessorCount) : 1;
            while (mVoiceList.Count < wanted)
                createVoice();
            foreach (SpVoice voice in mVoiceList)
                ConfigureVoice(voice);
        }

        protected void OnBegin()
        {
            for (int i = 0; i < mVoiceList.Count; i++)
                mFirstStreamOfJob[i] = mVoiceList[i].Status.LastStreamNumberQueued + 1;
            mCancelPending = false;
            mConversionResult = false;
            mIsPaused = false;
            mIsSpeaking = true;
            raise(Text2AudioBegin);
        }

        protected void OnComplete()
        {
            mIsSpeaking = false;
            mIsPaused = false;
            raise(Text2AudioComplete);
        }

        protected void OnProgressChanged()
        {
            raise(Text2AudioProgressChanged);
        }

        protected void setConversionResult(bool wasSuccessful)
        {
            mConversionResult = wasSuccessful;
        }

        protected void doResume()
        {
            if (!mIsPaused)
                return;
            mVoice.Resume();
            mIsPaused = false;
            raise(Text2AudioResume);
        }

        #endregion

        #region Private members

        private SpVoice createVoice()
        {
            SpVoice voice = new SpVoice();
            int index = mVoiceList.Count;
            mVoiceList.Add(voice);
            mFirstStreamOfJob.Add(1);
            voice.EndStream += delegate(int stream, object position) { onEndStream(index, stream); };
            voice.Sentence += delegate(int stream, object position, int characterPosition, int length)
            {
                mSentenceStartPos = characterPosition;
                mSentenceStartTime = DateTime.Now;
            };
            return voice;
        }

        private void onEndStream(int voiceIndex, int streamNumber)
        {
            if (!mIsSpeaking || streamNumber < mFirstStreamOfJob[voiceIndex])
                return;
            if (mCancelPending)
            {
                mCancelPending = false;
                conversionComplete(voiceIndex, false);
            }
            else
                conversionComplete(voiceIndex, true);
        }

        private SpObjectToken findToken(string voiceName)
        {
            return mTokens.Find(delegate(SpObjectToken t) { return t.GetAttribute("Name") == voiceName; });
        }

        private void raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
