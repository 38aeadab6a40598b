/*
 * Describes the bundled trial voices in a fixed in-code catalogue and acts on them through the
 * local-machine registry and Windows Installer. getAvailableTrialVoices builds the catalogue for a
 * manufacturer. getRealSpeakTrialVoice narrows it to voices whose product code has a key under
 * SOFTWARE\Microsoft, and that installed list drives the unregister, uninstall and status members.
 * Each voice's registration lives under SOFTWARE\SPEAK\VOICES in a subkey named by its
 * RegistryKey. Every call rebuilds its lists, so no state is kept between calls.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Diagnostics;

namespace Text2GoLib
{
  /// <summary>
  /// Immutable description of one trial voice; only the list returned by LanguageVariants can still
  /// be changed by callers.
  /// </summary>
  public class TrialVoice {
    #region Fields
    private string name;
    private TrialVoiceManufacturer manufacturer;
    private string language;
    private List<string> languageVariants = new List<string>();
    private string productCode;
    private string registryKey;
    private string downloadUrl;

    #endregion //Fields

    #region Construction
    /// <summary>
    /// Each language variant is a region suffix; with language "en" and variants "GB" and "US", the
    /// voice matches the culture names en-GB and en-US.
    /// </summary>
    public TrialVoice(string name, TrialVoiceManufacturer manufacturer, string productCode, string registryKey, string downloadURL, string language, params string[] languageVariants) {
      this.name = name;
      this.manufacturer = manufacturer;
      this.productCode = productCode;
      this.registryKey = registryKey;
      this.downloadUrl = downloadURL;
      this.language = language;

      //populate list of Language Variants
      foreach(string variant in languageVariants) {
        this.languageVariants.Add(variant);
      }

    }
    #endregion //Construction

    #region Properties 
    public string Name { get { return this.name; } }
    public TrialVoiceManufacturer Manufacturer { get { return this.manufacturer; } }
    public string ProductCode { get { return this.productCode; } }
    public string RegistryKey { get { return this.registryKey; } }
    public string Language { get { return this.language; } }
    /// <summary>
    /// Returns the stored list itself, so changes made by a caller alter this voice.
    /// </summary>
    public List<string> LanguageVariants { get { return this.languageVariants; } }
    public string DownloadURL { get { return this.downloadUrl; } }
    #endregion //Properties
  }

  public class TrialVoiceManager {

    #region singleton methods

    /// <summary>
    /// Returns at once on an exact culture match with any variant. Otherwise it remembers a voice
    /// without variants whose language equals the neutral culture, and a later such voice replaces
    /// an earlier one. Otherwise it falls back to the first catalogue entry. Under en-GB, the first
    /// voice offering GB is returned. Under en-IE, with manufacturer All, the variant-free "en"
    /// voice is chosen. If the catalogue is empty, the final indexing throws.
    /// </summary>
    public static TrialVoice GetLanguageSpecificTrialVoice(TrialVoiceManufacturer manufacturer) {
      TrialVoice result = null;
      List<TrialVoice> availableTrialVoices = getAvailableTrialVoices(manufacturer);

      CultureInfo currentCulture = CultureInfo.CurrentCulture;
      CultureInfo baseCulture = currentCulture;

      //walk up to the neutral parent culture
      while(!baseCulture.IsNeutralCulture && baseCulture.Parent!=null) {
        baseCulture = baseCulture.Parent;
      }

      foreach(TrialVoice trialVoice in availableTrialVoices) {
        List<string> variants = trialVoice.LanguageVariants;

        //check for simple language match
        if(variants.Count == 0 && baseCulture.Name == trialVoice.Language) {
          result = trialVoice;
        } else {
          //check for perfect language match, or one of 
          //the language variants
          foreach(string variant in variants) {
            if(string.Format("{0}-{1}", trialVoice.Language, variant) == currentCulture.Name) {
              return trialVoice;
            }
          }
        }
      }

      //no perfect language match, but some other Language
      //was found 
      if(result != null) {
        return result;
      }

      //If there's no Language Match we get the first
      //Trial Voice avialable for the given manufacturer
      return availableTrialVoices[0];
    }

    public static void UnRegisterTrialVoices() {
      // Only catalogue voices that are installed are touched; a voice with a missing key or a
      // failed delete is skipped without stopping the loop.
      List<TrialVoice> availableTrialVoices = getRealSpeakTrialVoice(TrialVoiceManufacturer.RealSpeak);

      foreach(TrialVoice trialVoice in availableTrialVoices) {
        try {
          Registry.LocalMachine.DeleteSubKeyTree(Path.Combine("SOFTWARE\\SPEAK\\VOICES", trialVoice.RegistryKey));
        } catch(Exception){
          continue;
        }
      }
    }

    /// <summary>
    /// Runs a passive Windows Installer removal for each installed voice by product code and waits
    /// for each to finish, so the removals never overlap; a voice whose process cannot start is
    /// skipped.
    /// </summary>
    public static void UninstallTrialVoices() {
      List<TrialVoice> availableTrialVoices = getRealSpeakTrialVoice(TrialVoiceManufacturer.RealSpeak);

      foreach(TrialVoice trialVoice in availableTrialVoices) {
        try {
          Process wi = Process.Start("msiexec.exe", string.Format("/x {0} /passive", trialVoice.ProductCode));
          wi.WaitForExit();
        } catch(Exception) {
          continue;
        }
      }

    }
    #endregion //singleton methods

    #region propereties and static methods

    public static bool IsTrialVoiceInstalled {
      get {
        return getRealSpeakTrialVoice(TrialVoiceManufacturer.RealSpeak).Count > 0 ;
      }
    }

    /// <summary>
    /// True as soon as any installed voice has its subkey under SOFTWARE\SPEAK\VOICES, and false
    /// when that parent key is absent.
    /// </summary>
    public static bool IsTrialVoiceRegistered {
      get {

        RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey( "SOFTWARE\\SPEAK\\VOICES" );

        if(softwareKey!=null) {
          List<TrialVoice> availableTrialVoices = getRealSpeakTrialVoice(TrialVoiceManufacturer.RealSpeak);

          foreach(TrialVoice trialVoice in availableTrialVoices) {
            if(softwareKey.OpenSubKey(trialVoice.RegistryKey) != null) return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Looks the voice up among all manufacturers by product code and grants EVERYONE full control
    /// of its voice key, inherited by subkeys. An unknown code or a missing key does nothing.
    /// Errors from opening the key for writing or from setting the ACL are not caught here.
    /// </summary>
    public static void GiveAllUsersFullControlOfVoiceKey(string trialVoiceProductCode) {
      TrialVoice voice = getTrialVoice(trialVoiceProductCode);

      if(voice != null) {
        RegistryKey speakKey = Registry.LocalMachine.OpenSubKey(Path.Combine("SOFTWARE\\SPEAK\\VOICES", voice.RegistryKey ), true);

        if(speakKey!=null) {
          RegistrySecurity rs = speakKey.GetAccessControl();
          RegistryAccessRule accessRulesEveryoneFullControlAccess = 
                  new RegistryAccessRule("EVERYONE", 
                                     RegistryRights.FullControl,
                                     InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                     PropagationFlags.None,
                                     AccessControlType.Allow);

          rs.AddAccessRule(accessRulesEveryoneFullControlAccess);
          speakKey.SetAccessControl(rs);
        }
      }
    }

    #endregion //properties and static methods

    #region private methods
    /// <summary>
    /// Keeps, in catalogue order, those voices of the given manufacturer whose product code exists
    /// as a subkey of HKLM\SOFTWARE\Microsoft.
    /// </summary>
    static List<TrialVoice> getRealSpeakTrialVoice(TrialVoiceManufacturer manufacturer) {
      List<TrialVoice> allTrialVoices = getAvailableTrialVoices(manufacturer);
      List<TrialVoice> realSpeakVoices = new List<TrialVoice>();

      RegistryKey microsoftKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft");

      if(microsoftKey!=null) {
        foreach(TrialVoice allTrialVoice in allTrialVoices) {
          if(microsoftKey.OpenSubKey(allTrialVoice.ProductCode) != null) {
            realSpeakVoices.Add(allTrialVoice);
          }
        }
      }

      return realSpeakVoices;
    }



    /// <summary>
    /// Builds a new list on every call. The order matters, because GetLanguageSpecificTrialVoice
    /// falls back to element 0, and with All the first voice is the one added first.
    /// </summary>
    static List<TrialVoice> getAvailableTrialVoices(TrialVoiceManufacturer manufacturer) {
      List<TrialVoice> result = new List<TrialVoice>();

      if(manufacturer==TrialVoiceManufacturer.All ||manufacturer==TrialVoiceManufacturer.RealSpeak) {
        result.Add(new TrialVoice("RealSpeak",
                   TrialVoiceManufacturer.RealSpeak,
                   "{7D6EF8FB-DC94-47DF-B1D9-FD5A7309B1D7}",
                   "RealSpeak 4.00",
                   "http://www.voices.example/realspeak",
                   "en"));
      }

      if(manufacturer==TrialVoiceManufacturer.All ||manufacturer==TrialVoiceManufacturer.IVONA) {
        result.Add(new TrialVoice("IVONA Text To Speech",
                   TrialVoiceManufacturer.IVONA,
                   "{3D6FC232-CCDA-4918-A705-E2A788655C33}",
                   "IVO Lernout & Hauspie Text-To-Speech 2",
                   "http://www.voices.example/voices/trialvoice.php?get=958",
                   "en", new string[] { "GB","US","AU"}));

        result.Add(new TrialVoice("NeoSpeech F2F TTS",
                   TrialVoiceManufacturer.IVONA,
                   "{D750BEE3-A2A0-498D-8304-FAC6278E9C2B}",
                   "NeoSpeech L&H TTS - Female 1 - English",
                   "http://www.voices.example/voices/trialvoice.php?get=946",
                   "cn"));
      }
      return result;
    
    }

    /// <summary>
    /// Compares product codes exactly and case-sensitively, and returns null when none matches.
    /// </summary>
    static TrialVoice getTrialVoice(string productCode) {
      List<TrialVoice> allTrialVoices = getAvailableTrialVoices(TrialVoiceManufacturer.All);

      foreach(TrialVoice trialVoice in allTrialVoices) {
        if(trialVoice.ProductCode == productCode) {
          return trialVoice;
        }
      }

      return null;
    }
    #endregion //private methods

    public TrialVoiceManager() { }

}
}
