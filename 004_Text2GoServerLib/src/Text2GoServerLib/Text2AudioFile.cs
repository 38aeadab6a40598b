/*
 * Converts a list of text chapters into MP3 audio by splitting each chapter into phrases of up to
 * 250 words and speaking them in parallel. Each voice in VoiceList renders into its own memory
 * stream. As each asynchronous Speak finishes, conversionComplete stores that phrase's PCM bytes
 * by phrase index, writes every finished phrase that is next in order to the MP3 writer, and gives
 * the freed voice the next unstarted phrase. After a chapter's last phrase is written, it moves on
 * to the next chapter, optionally in a new numbered file, and records chapter start times. At the
 * end it closes the writer and reports the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using SpeechLib;
using WaveLib;
using Text2GoLib;

namespace Text2GoServerLib
{
	public class Text2AudioFile : TextConverter
	{
		#region Private Members

		Yeti.MMedia.Mp3.Mp3Writer mFileWriter;
		Yeti.MMedia.Mp3.Mp3WriterConfig mFileWriterConfig;
		List<string> mChaptersToConvert;
		List<string> mPhrases; //Chapters are broken down into smaller pieces with a relatively small word count
		List<SpeechLib.SpMemoryStream> mStreams = new List<SpMemoryStream>(); //A stream for every voice in the current voice pool
		/// <summary>
		/// Start time of each chapter in milliseconds, one entry per chapter, derived from PCM
		/// bytes divided by bytes per second.
		/// </summary>
		List<long> mChapterPositions = new List<long>();
		List<int> mStreamIdx = new List<int>(); //Track the phrase index positions for each stream
		List<KeyValuePair<byte[], long>> mPhraseSound; //Used to keep track of the phrases as they are completed asynchronously
		string mFilename;
		bool mSplitIntoFiles;
		int mChapterIndex; //Current chapter being synthesized
		int mPhraseIndex; //Current phrase index into the chapter list
		int mPhraseWriteIndex; //Current phrase that is being written to the the output mp3 file
		long mTotalBytesWritten;
		/// <summary>
		/// Holds the format's average bytes per second, despite the name. Byte counts are divided
		/// by it to get seconds.
		/// </summary>
		int mBitRate;
		DateTime mStartTime;

		#endregion

		#region Constructors

		public Text2AudioFile()
			: base(true)
		{
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// A single text becomes a one-chapter list written to one file.
		/// </summary>
		protected override void doSpeak(string text, string filename)
		{
			List<string> textList = new List<string>(1);
			textList.Add(text);
			doSpeakMultiple(textList, filename, false);
		}

		/// <summary>
		/// Break up a chunk of text into consumable pieces. This call is high level; it starts up the Text to Voice SAPI object,
		/// preprocesses the text, then reduces it into the smallest pieces (phrases). Then it reads back each phrase into the output steam,
		/// and once all tasks are complete, it invokes the conversionComplete callback.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="filename"></param>
		/// <param name="useSeparateFiles"></param>
		protected override void doSpeakMultiple(List<string> text, string filename, bool useSeparateFiles)
		{
			try
			{
				mChapterPositions = new List<long>(text.Count);
				mChaptersToConvert = text;
				mChapterIndex = 0;
				mTotalBytesWritten = 0;
				mFilename = filename;
				mSplitIntoFiles = useSeparateFiles;

				OnBegin();

				ConfigureVoices();

				// Each voice gets its own stream so audio from voices speaking at once never
				// mixes. mStreamIdx gets a matching slot for the phrase each voice is working on.
				for (int i = 0; i < VoiceList.Count; i++)
				{
					SpMemoryStream stream = new SpMemoryStream();
					VoiceList[i].AudioOutputStream = stream;
					mStreams.Add(stream);
					mStreamIdx.Add(0);								
				}

				//Prepare the mp3 compression engine:				
				SpWaveFormatEx format = Voice.AudioOutputStream.Format.GetWaveFormatEx();
				// The encoder takes the PCM sample rate, bit depth and channel count from Voice's
				// output stream, so the bytes written later must be in that format.
				mFileWriterConfig = new Yeti.MMedia.Mp3.Mp3WriterConfig(new WaveFormat(format.SamplesPerSec, format.BitsPerSample, format.Channels));

				//Set up the bitrate according to settings:
				mFileWriterConfig.Mp3Config.format.lhv1.dwBitrate = AppConfig.SettingsProvider.GetInstance().GetSettings().MP3AudioQuality / 2 * (uint)format.Channels;
				// The bitrate on the line above must already be in the config, because this
				// creates the first writer from it. The quality setting is halved and then
				// multiplied by the channel count, so 128 gives 64 for mono and 128 for stereo.
				setFilename(1);
				mBitRate = format.AvgBytesPerSec;
			
				// Seeking 0 from the current position returns the current byte offset. Dividing it
				// by bytes per second gives milliseconds, so 16000 bytes at 32000 bytes/s is 500
				// ms and an empty stream is 0.
				decimal currPos = (decimal)mStreams[0].Seek(0, SpeechStreamSeekPositionType.SSSPTRelativeToCurrentPosition);
				mChapterPositions.Add(Convert.ToInt64(currPos * 1000 / format.AvgBytesPerSec));

				mStartTime = DateTime.Now;
				Trace.WriteLine(string.Format("Start:{0}", mStartTime));

				doNextAsynchronousConversion();
			}
			catch (Exception ex)
			{
				EventLogUtilities.logException(EventLogSource.Core, ex);
				conversionComplete(0, false); //Early exit from conversion on failure
			}
		}

		void doNextAsynchronousConversion()
		{
			mPhrases = StringUtilities.SplitChaptersByWordCount(mChaptersToConvert[mChapterIndex], 250, false);
			Trace.WriteLine(String.Format("Converting {0} to {1} phrase(s)", mChapterIndex, mPhrases.Count));
			prepareForSynthesize();
			mPhraseWriteIndex = 0;
			// At most one phrase is started per voice. With 3 voices and 10 phrases, phrases 0 to
			// 2 start and mPhraseIndex becomes 2, the last phrase handed out. With 1 phrase, only
			// voice 0 speaks.
			int iterationCount = Math.Min(VoiceList.Count, mPhrases.Count);
			mPhraseIndex = iterationCount - 1;
			for (int i = 0; i < iterationCount; i++)
			{
				// The async flag makes Speak return at once, and the finished phrase is handled in
				// conversionComplete. The XML flag makes SAPI read the phrase as markup.
				VoiceList[i].Speak(mPhrases[i], SpeechVoiceSpeakFlags.SVSFlagsAsync | SpeechVoiceSpeakFlags.SVSFIsXML);
				mStreamIdx[i] = i;
			}
		}

		/// <summary>
		/// Called once for every phrase that is done being converted into audio. When all phrases are finished, the conversion is completed.
		/// </summary>
		/// <param name="voiceIndex"></param>
		/// <param name="wasSuccessful"></param>
		protected override void conversionComplete(int voiceIndex, bool wasSuccessful)
		{
			if (wasSuccessful)
			{
				try
				{
					#region Get the done phrase's audio and save it
					SpMemoryStream stream = mStreams[voiceIndex];
					SpVoice voice = VoiceList[voiceIndex];
					int markupIdx = mStreamIdx[voiceIndex];
					// After speaking, the stream's position equals the byte length of the rendered
					// audio. It is stored in the phrase's own slot, so it lands there whatever
					// order the voices finish in.
					long length = Convert.ToInt64(stream.Seek(0, SpeechStreamSeekPositionType.SSSPTRelativeToCurrentPosition));
					mPhraseSound[markupIdx] = new KeyValuePair<byte[], long>(stream.GetData() as byte[], length);
					//dispose of the memory consumed by the markup:
					stream.SetData(null);

					Trace.WriteLine(String.Format("Converted Voice Idx:{0} Phrase Idx:{1}", voiceIndex, markupIdx));

					//Write converted mp3 audio for each contiguous phrase which has been done transcoding 
					//(ensures that audio is inserted in the correct order per phrase regardless of the order of completion)
					bool notifyPercentComplete = false;
					// Example with phrases 0 to 2 in flight: if 2 finishes first it is only
					// stored, because slot 0 is still empty. When 0 finishes, it is written and
					// the loop stops at 1. When 1 finishes, both 1 and 2 are written. Written
					// slots are emptied to free their bytes.
					while (mPhraseWriteIndex < mPhraseSound.Count && mPhraseSound[mPhraseWriteIndex].Key != null) //while there is already-converted audio at the next position 
					{
						Trace.WriteLine(String.Format("\tWriting Output for Phrase Idx:{0}", mPhraseWriteIndex));
						length = mPhraseSound[mPhraseWriteIndex].Value;
						mFileWriter.Write(mPhraseSound[mPhraseWriteIndex].Key, 0, Convert.ToInt32(length));
						mPhraseSound[mPhraseWriteIndex] = new KeyValuePair<byte[], long>(null, 0);
						mTotalBytesWritten += length;
						mPhraseWriteIndex++;
						notifyPercentComplete = true;
					}
					if (notifyPercentComplete)
						OnProgressChanged();
					#endregion

					#region handle converting a subsequent chapter or phrase in a chapter
					// The freed voice takes the next unstarted phrase, and mStreamIdx records
					// which slot its audio belongs to when it finishes.
					if (++mPhraseIndex < mPhrases.Count) //more phrases in the chapter -- convert the rest of the current chapter
					{
						Trace.WriteLine(String.Format("Converting Phrase Idx:{0}", mPhraseIndex));
						mStreamIdx[voiceIndex] = mPhraseIndex;
						voice.Speak(mPhrases[mPhraseIndex], SpeechVoiceSpeakFlags.SVSFlagsAsync | SpeechVoiceSpeakFlags.SVSFIsXML);
						return;
					}
					else if (mPhraseWriteIndex < mPhrases.Count) //Wait for the final sound to be generated:
					{
						Trace.WriteLine(String.Format("Waiting for final sound gen"));
						return;
					}
					else if (++mChapterIndex < mChaptersToConvert.Count) //more chapters -- convert the subsequent chapter
					{
						if (mSplitIntoFiles)
							setFilename(mChapterIndex + 1);

						mChapterPositions.Add(mTotalBytesWritten * 1000 / mBitRate);
						doNextAsynchronousConversion();

						OnProgressChanged();
						return;
					}
					else //conversion complete
					{
						// The track length in seconds is total PCM bytes divided by bytes per
						// second.
						Text2GoStats.addTrack(Convert.ToInt32(mTotalBytesWritten / mBitRate));
					}
					#endregion
				}
				catch (Exception ex)
				{
					EventLogUtilities.logException(EventLogSource.Core, ex);
					// An exception becomes a failed result and falls through to the shared
					// completion steps below, so the writer is still closed and OnComplete still
					// runs.
					wasSuccessful = false;
				}
			}

			// Reached when the last chapter finishes, when a callback fails, and from
			// doSpeakMultiple's catch block with a failed result.
			DateTime endTime = DateTime.Now;
			Trace.WriteLine(string.Format("End:{0} Duration:{1}", endTime, (endTime - mStartTime)));
			OnProgressChanged();
			cleanupMp3Resources();

			//Make sure this is always called at the end of all successful conversion, or on early exit, even in failure cases:
			setConversionResult(wasSuccessful);
			OnComplete();
		}

		void prepareForSynthesize()
		{
			// Each phrase gets one slot whose null Key means "not converted yet", which is what
			// the ordered write loop tests.
			mPhraseSound = new List<KeyValuePair<byte[], long>>(mPhrases.Count);
			for (int i = 0; i < mPhrases.Count; i++)
				mPhraseSound.Add(new KeyValuePair<byte[], long>(null, 0));
		}

		/// <summary>
		/// The previous part's writer is closed before the next is opened. FileMode.Create replaces
		/// any existing file of that name. When splitting, the name is numbered from the part
		/// number and the chapter count.
		/// </summary>
		void setFilename(int partNum)
		{
			if(mFileWriter != null)
			{
				mFileWriter.Close();
				mFileWriter = null;
			}

			string filenameToSave = mSplitIntoFiles ? FileUtilities.GetNumberedFilename(mFilename, partNum, mChaptersToConvert.Count) : mFilename;			
			mFileWriter = new Yeti.MMedia.Mp3.Mp3Writer(new FileStream(filenameToSave, FileMode.Create), mFileWriterConfig);
		}

		void cleanupMp3Resources()
		{
			//dispose of the memory consumed by the markup:
			mStreams.Clear();

			//close the connections to the mp3 objects:
			if (mFileWriter != null)
			{
				mFileWriter.Close();
				mFileWriter = null;
			}
		}

		#endregion

		#region Public Properties

		public List<long> ChapterPositions
		{
			get { return mChapterPositions; }
		}

		/// <summary>
		/// The share per chapter is 100 divided by the chapter count in integer division, so 3
		/// chapters give 33 each. With 4 chapters, in chapter 1 with 5 of 10 phrases written, the
		/// result is 25 + 25 × 5/10 = 37.5, which rounds to 38. At the end of 3 chapters, 33 × 3 +
		/// 33 = 132 is capped to 100.
		/// </summary>
		public int PercentComplete
		{
			get
			{
				double result = 0;
				if (mChaptersToConvert != null && mChaptersToConvert.Count > 0)
				{
					double percentPerChapter = 100 / mChaptersToConvert.Count;
					result = percentPerChapter * mChapterIndex; //Go for the easy, 100% win if we converted this chapter.
					if (mPhrases != null && mPhrases.Count > 0) //Not complete, check to see how far we are in the current chapter
						result += percentPerChapter * mPhraseWriteIndex / mPhrases.Count;						
				}				
				return Math.Min(100, Convert.ToInt32(result));
			}
		}
		#endregion
	}
}
