/*
 * Wires a set of host-supplied menu items to the shared Text2GoLocalServer instance. Clicks become
 * server calls, and server events refresh the items' checks, labels, images, tooltips and enabled
 * states. initialise must run first, because it fetches the server and several menu setters
 * subscribe to its events. Each menu property setter detaches its handlers from the item it
 * replaces and attaches them to the new one, so Dispose can release everything by setting every
 * property to null. Voice and playlist submenus are built when they open, and the host refreshes
 * the speech labels by calling updateSpeechMenuCmdStates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Timers;
using System.Windows.Forms;

using Text2GoLib;
using Text2GoServerLib;
using SourceGrid.Cells;

namespace QuadaRen
{
        /// <summary>
        /// Derives from MarshalByRefObject so an instance can be used across a .NET Remoting
        /// boundary by reference rather than copied. Together with InitializeLifetimeService
        /// returning null, the remoted object does not expire on a lease timeout. Disposal undoes
        /// every event subscription made through the menu properties and through initialise.
        /// </summary>
        public class Text2GoCommonController : MarshalByRefObject, IDisposable
        {
                /// <summary>
                /// Backing fields for the host's menu items, any of which may stay null. Every
                /// refresh method checks its item for null first, and each click or opening handler
                /// is attached only while its item is set, so a host can supply just the items it
                /// shows.
                /// </summary>
                private ToolStripMenuItem _VoiceMenu;
                private ToolStripMenuItem _PlayListMenu;
                private ToolStripMenuItem _ViewEditMenu;
                private ToolStripMenuItem _AutoAddMenu;
                private ToolStripMenuItem _AutoSpeakMenu;
                private ToolStripMenuItem _ClearAllMenu;
                private ToolStripMenuItem _ClearLastMenu;
                private ToolStripMenuItem _SpeakAllMenu;
                private ToolStripMenuItem _StopSpeakingMenu;
                private ToolStripMenuItem _CancelMenu;
                private ToolStripMenuItem _ShowStatusMenu;
                private ToolStripMenuItem _PronunciationMenu;
                private ToolStripMenuItem _CheckClipboardMenu;
                private ToolStripMenuItem _CheckCurrentDocMenu;
                private ToolStripMenuItem _CheckExistingDocsMenu;
                private ToolStripMenuItem _EditCorrectionsMenu;
                private ToolStripMenuItem _DictionariesMenu;
                private ToolStripMenuItem _CleanupRulesMenu;
                private ToolStripMenuItem _OptionsMenu;
                private ToolStripMenuItem _AboutMenu;
                private ToolStripMenuItem _HelpMenu;
                private ToolStripMenuItem _SupportMenu;
                private ToolStripMenuItem _GettingStartedMenu;
                private ToolStripMenuItem _RegisterMenu;
                private ToolStripMenuItem _OpenMenu;
                private ToolStripMenuItem _OpenFileMenu;
                private ToolStripMenuItem _OpenUrlMenu;
                private ToolStripMenuItem _OpenClipboardUrlMenu;
                /// <summary>
                /// Set only by initialise, from Text2GoLocalServer.Instance, and null until then.
                /// The setters of VoiceMenu, PlayListMenu, AutoAddMenu and CancelMenu subscribe to
                /// server events, so those properties must be assigned after initialise has run.
                /// </summary>
                private Text2GoLocalServer _server;
                /// <summary>
                /// Starts as an AutomaticToolTipManager and can be swapped through ToolTipManager.
                /// Every tooltip in this class goes through it except the check-clipboard item's,
                /// which is set on ToolTipText directly.
                /// </summary>
                private IToolTipManager _ToolTipManager = new AutomaticToolTipManager();
                /// <summary>
                /// Swapping the voice item moves two subscriptions: the server's
                /// CurrentVoiceChanged, which re-syncs the check marks, and the item's
                /// DropDownOpening, which builds the voice list on demand.
                /// </summary>
                public ToolStripMenuItem VoiceMenu
                {
                        get { return _VoiceMenu; }
                        set
                        {
                                // The old item is unhooked before the field changes, so it stops
                                // driving the server. The new item, if any, is then hooked and
                                // given its image. Assigning null only unhooks, which is how
                                // Dispose releases items, and assigning the same item again
                                // changes nothing.
                                if (_VoiceMenu != value)
                                {
                                        if ( _VoiceMenu != null )
                                        {
                                                // The server subscription is removed only when a
                                                // previous item existed, matching the add below.
                                                // Each attached voice item therefore accounts for
                                                // exactly one CurrentVoiceChanged handler.
                                                _server.CurrentVoiceChanged -= onCurrentVoiceChanged;
                                                _VoiceMenu.DropDownOpening -= onVoiceMenuDropDownOpening;
                                        }
                                        _VoiceMenu = value;
                                        if ( _VoiceMenu != null )
                                        {
                                                _server.CurrentVoiceChanged += onCurrentVoiceChanged;
                                                _VoiceMenu.DropDownOpening += onVoiceMenuDropDownOpening;
                                                _VoiceMenu.Image = SharedProperties.VoiceMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Same hook-and-unhook scheme as VoiceMenu, tying the server's
                /// CurrentPlayListChanged and the item's DropDownOpening to whichever playlist item
                /// is attached.
                /// </summary>
                public ToolStripMenuItem PlayListMenu
                {
                        get { return _PlayListMenu; }
                        set
                        {
                                if (_PlayListMenu != value)
                                {
                                        if ( _PlayListMenu != null )
                                        {
                                                _server.CurrentPlayListChanged -= onCurrentPlayListChanged;
				                _PlayListMenu.DropDownOpening -= onPlayListMenuDropDownOpening;
                                        }
                                        _PlayListMenu = value;
                                        if ( _PlayListMenu != null )
                                        {
                                                _server.CurrentPlayListChanged += onCurrentPlayListChanged;
                                                _PlayListMenu.DropDownOpening += onPlayListMenuDropDownOpening;
                                                _PlayListMenu.Image = SharedProperties.PlayListMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Only a Click handler and image are wired here. The item's enabled state and
                /// tooltip are set later by setCommandEnabledStates, when the connection state or
                /// the current document changes.
                /// </summary>
                public ToolStripMenuItem ViewEditMenu
                {
                        get { return _ViewEditMenu; }
                        set
                        {
                                if (_ViewEditMenu != value)
                                {
                                        if ( _ViewEditMenu != null ) _ViewEditMenu.Click -= onViewEditMenuClick;
                                        _ViewEditMenu = value;
                                        if ( _ViewEditMenu != null )
                                        {
                                                _ViewEditMenu.Click += onViewEditMenuClick;
                                                _ViewEditMenu.Image = SharedProperties.ViewEditMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Besides the click toggle, this item carries the server's
                /// IsAutoAddFromClipboardEnabledChanged subscription. Its handler refreshes both
                /// the auto-add and the auto-speak items, so detaching this item also stops
                /// auto-speak refreshes.
                /// </summary>
                public ToolStripMenuItem AutoAddMenu
                {
                        get { return _AutoAddMenu; }
                        set
                        {
                                if (_AutoAddMenu != value)
                                {
                                        if ( _AutoAddMenu != null )
                                        {
                                                _AutoAddMenu.Click -= onAutoAddMenuClick;
                                                _server.IsAutoAddFromClipboardEnabledChanged -= onAutoAddEnabledChanged;
                                        }
                                        _AutoAddMenu = value;
                                        if ( _AutoAddMenu != null )
                                        {
                                                _server.IsAutoAddFromClipboardEnabledChanged += onAutoAddEnabledChanged;
                                                _AutoAddMenu.Click += onAutoAddMenuClick;
                                                // Attaches with the disabled image and the generic
                                                // tooltip, whatever the server's current setting is.
                                                // The On/Off label, image and tooltip are applied
                                                // only when setAutoAddMenuCmdState runs, which
                                                // happens on an enabled-state change or a
                                                // connection-state change.
                                                _AutoAddMenu.Image = SharedProperties.AutoAddFromClipboardDisabled;
                                                _ToolTipManager.setToolTip( _AutoAddMenu, "Controls.Menu.Item.AutoAdd.ToolTip" );
                                        }
                                }
                        }
                }
                /// <summary>
                /// Subscribes to no server event of its own. Its On/Off look is refreshed only by
                /// setAutoSpeakMenuCmdState, which runs from onAutoAddEnabledChanged.
                /// </summary>
                public ToolStripMenuItem AutoSpeakMenu
                {
                        get { return _AutoSpeakMenu; }
                        set
                        {
                                if (_AutoSpeakMenu != value)
                                {
                                        if ( _AutoSpeakMenu != null ) _AutoSpeakMenu.Click -= onAutoSpeakMenuClick;
                                        _AutoSpeakMenu = value;
                                        if ( _AutoSpeakMenu != null )
                                        {
                                                _AutoSpeakMenu.Click += onAutoSpeakMenuClick;
                                                // Shows the disabled image until
                                                // setAutoSpeakMenuCmdState first runs, even if
                                                // auto-speak is already on at the server.
                                                _AutoSpeakMenu.Image = SharedProperties.AutoSpeakFromClipboardDisabled;
                                                _ToolTipManager.setToolTip( _AutoSpeakMenu, "Controls.Menu.Item.AutoSpeak.ToolTip" );
                                        }
                                }
                        }
                }
                /// <summary>
                /// Wires only the click and image. Enabled state and the document-text tooltip come
                /// from setCommandEnabledStates.
                /// </summary>
                public ToolStripMenuItem ClearAllMenu
                {
                        get { return _ClearAllMenu; }
                        set
                        {
                                if (_ClearAllMenu != value)
                                {
                                        if ( _ClearAllMenu != null ) _ClearAllMenu.Click -= onClearAllMenuClick;
                                        _ClearAllMenu = value;
                                        if ( _ClearAllMenu != null )
                                        {
                                                _ClearAllMenu.Click += onClearAllMenuClick;
                                                _ClearAllMenu.Image = SharedProperties.ClearAllMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Wires only the click and image. In setCommandEnabledStates this item's tooltip
                /// previews the last text added rather than the whole document.
                /// </summary>
                public ToolStripMenuItem ClearLastMenu
                {
                        get { return _ClearLastMenu; }
                        set
                        {
                                if (_ClearLastMenu != value)
                                {
                                        if ( _ClearLastMenu != null ) _ClearLastMenu.Click -= onClearLastMenuClick;
                                        _ClearLastMenu = value;
                                        if ( _ClearLastMenu != null )
                                        {
                                                _ClearLastMenu.Click += onClearLastMenuClick;
                                                _ClearLastMenu.Image = SharedProperties.ClearLastMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// A click either starts, pauses or resumes speech. The image and text set here are
                /// later replaced by updateSpeechMenuCmdStates to reflect the current speaking and
                /// pause state.
                /// </summary>
                public ToolStripMenuItem SpeakAllMenu
                {
                        get { return _SpeakAllMenu; }
                        set
                        {
                                if (_SpeakAllMenu != value)
                                {
                                        if ( _SpeakAllMenu != null ) _SpeakAllMenu.Click -= onSpeakAllMenuClick;
                                        _SpeakAllMenu = value;
                                        if ( _SpeakAllMenu != null )
                                        {
                                                _SpeakAllMenu.Click += onSpeakAllMenuClick;
                                                _SpeakAllMenu.Image = SharedProperties.SpeakAllMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Wires only the click and image. The enabled state follows the server's speaking
                /// flag, but only when updateSpeechMenuCmdStates is called.
                /// </summary>
                public ToolStripMenuItem StopSpeakingMenu
                {
                        get { return _StopSpeakingMenu; }
                        set
                        {
                                if (_StopSpeakingMenu != value)
                                {
                                        if ( _StopSpeakingMenu != null ) _StopSpeakingMenu.Click -= onStopSpeakingMenuClick;
                                        _StopSpeakingMenu = value;
                                        if ( _StopSpeakingMenu != null )
                                        {
                                                _StopSpeakingMenu.Click += onStopSpeakingMenuClick;
                                                _StopSpeakingMenu.Image = SharedProperties.StopSpeakingMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// This item owns three server subscriptions: Text2AudioBegin, Text2AudioComplete
                /// and TrackExportComplete. Each re-reads IsProcessing to enable or disable the
                /// item.
                /// </summary>
                public ToolStripMenuItem CancelMenu
                {
                        get { return _CancelMenu; }
                        set
                        {
                                if (_CancelMenu != value)
                                {
                                        if ( _CancelMenu != null )
                                        {
                                                _server.Text2AudioBegin -= onText2AudioBegin;
                                                _server.Text2AudioComplete -= onText2AudioComplete;
                                                _server.TrackExportComplete -= onTrackExportComplete;
                                                _CancelMenu.Click -= onCancelMenuClick;
                                        }
                                        _CancelMenu = value;
                                        if ( _CancelMenu != null )
                                        {
                                                _server.Text2AudioBegin += onText2AudioBegin;
                                                _server.Text2AudioComplete += onText2AudioComplete;
                                                _server.TrackExportComplete += onTrackExportComplete;
                                                _CancelMenu.Click += onCancelMenuClick;
                                                _CancelMenu.Image = SharedProperties.CancelMenu;
                                                // Syncs the enabled state immediately, so an item
                                                // attached while processing is under way starts
                                                // enabled instead of waiting for the next server
                                                // event.
                                                setCancelMenuEnabledState();
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click opens the status view on its speaking tab through viewStatus.
                /// </summary>
                public ToolStripMenuItem ShowStatusMenu
                {
                        get { return _ShowStatusMenu; }
                        set
                        {
                                if (_ShowStatusMenu != value)
                                {
                                        if ( _ShowStatusMenu != null ) _ShowStatusMenu.Click -= onShowStatusMenuClick;
                                        _ShowStatusMenu = value;
                                        if ( _ShowStatusMenu != null )
                                        {
                                                _ShowStatusMenu.Click += onShowStatusMenuClick;
                                                _ShowStatusMenu.Image = SharedProperties.ShowStatusMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Hooks DropDownOpening rather than Click. The check-clipboard item's enabled
                /// state and tooltip are recomputed each time this submenu is about to open,
                /// reflecting the clipboard at that moment.
                /// </summary>
                public ToolStripMenuItem PronunciationMenu
                {
                        get { return _PronunciationMenu; }
                        set
                        {
                                if (_PronunciationMenu != value)
                                {
                                        if ( _PronunciationMenu != null ) _PronunciationMenu.DropDownOpening -= onPronunciationMenuClick;
                                        _PronunciationMenu = value;
                                        if ( _PronunciationMenu != null )
                                        {
                                                _PronunciationMenu.DropDownOpening += onPronunciationMenuClick;
                                                _PronunciationMenu.Image = SharedProperties.PronunciationMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click re-reads the text source and sends that text for a pronunciation
                /// check. Enabled state and tooltip are set when the pronunciation submenu opens.
                /// </summary>
                public ToolStripMenuItem CheckClipboardMenu
                {
                        get { return _CheckClipboardMenu; }
                        set
                        {
                                if (_CheckClipboardMenu != value)
                                {
                                        if ( _CheckClipboardMenu != null ) _CheckClipboardMenu.Click -= onCheckClipboardMenuClick;
                                        _CheckClipboardMenu = value;
                                        if ( _CheckClipboardMenu != null )
                                        {
                                                _CheckClipboardMenu.Click += onCheckClipboardMenuClick;
                                                _CheckClipboardMenu.Image = SharedProperties.CheckClipboardMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click checks the server's current document. Enabled state and tooltip come
                /// from setCommandEnabledStates, alongside the other document commands.
                /// </summary>
                public ToolStripMenuItem CheckCurrentDocMenu
                {
                        get { return _CheckCurrentDocMenu; }
                        set
                        {
                                if (_CheckCurrentDocMenu != value)
                                {
                                        if ( _CheckCurrentDocMenu != null ) _CheckCurrentDocMenu.Click -= onCheckCurrentDocMenuClick;
                                        _CheckCurrentDocMenu = value;
                                        if ( _CheckCurrentDocMenu != null )
                                        {
                                                _CheckCurrentDocMenu.Click += onCheckCurrentDocMenuClick;
                                                _CheckCurrentDocMenu.Image = SharedProperties.CheckCurrentMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click opens the status view on its pronunciation tab rather than calling a
                /// check directly.
                /// </summary>
                public ToolStripMenuItem CheckExistingDocsMenu
                {
                        get { return _CheckExistingDocsMenu; }
                        set
                        {
                                if (_CheckExistingDocsMenu != value)
                                {
                                        if ( _CheckExistingDocsMenu != null ) _CheckExistingDocsMenu.Click -= onCheckExistingDocsMenuClick;
                                        _CheckExistingDocsMenu = value;
                                        if ( _CheckExistingDocsMenu != null )
                                        {
                                                _CheckExistingDocsMenu.Click += onCheckExistingDocsMenuClick;
                                                _CheckExistingDocsMenu.Image = SharedProperties.CheckExistingMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click calls the document-list pronunciation check with an empty list.
                /// </summary>
                public ToolStripMenuItem EditCorrectionsMenu
                {
                        get { return _EditCorrectionsMenu; }
                        set
                        {
                                if (_EditCorrectionsMenu != value)
                                {
                                        if ( _EditCorrectionsMenu != null ) _EditCorrectionsMenu.Click -= onEditCorrectionsMenuClick;
                                        _EditCorrectionsMenu = value;
                                        if ( _EditCorrectionsMenu != null )
                                        {
                                                _EditCorrectionsMenu.Click += onEditCorrectionsMenuClick;
                                                _EditCorrectionsMenu.Image = SharedProperties.EditCorrectionsMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Wires the dictionaries view, which opens through a single server call.
                /// </summary>
                public ToolStripMenuItem DictionariesMenu
                {
                        get { return _DictionariesMenu; }
                        set
                        {
                                if (_DictionariesMenu != value)
                                {
                                        if ( _DictionariesMenu != null ) _DictionariesMenu.Click -= onDictionariesMenuClick;
                                        _DictionariesMenu = value;
                                        if ( _DictionariesMenu != null )
                                        {
                                                _DictionariesMenu.Click += onDictionariesMenuClick;
                                                _DictionariesMenu.Image = SharedProperties.EditDictionariesMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Wires the cleanup-rules view, which opens through a single server call.
                /// </summary>
                public ToolStripMenuItem CleanupRulesMenu
                {
                        get { return _CleanupRulesMenu; }
                        set
                        {
                                if (_CleanupRulesMenu != value)
                                {
                                        if ( _CleanupRulesMenu != null ) _CleanupRulesMenu.Click -= onCleanupRulesMenuClick;
                                        _CleanupRulesMenu = value;
                                        if ( _CleanupRulesMenu != null )
                                        {
                                                _CleanupRulesMenu.Click += onCleanupRulesMenuClick;
                                                _CleanupRulesMenu.Image = SharedProperties.EditCleanupRulesMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Wires the options editor, which opens through a single server call.
                /// </summary>
                public ToolStripMenuItem OptionsMenu
                {
                        get { return _OptionsMenu; }
                        set
                        {
                                if (_OptionsMenu != value)
                                {
                                        if ( _OptionsMenu != null ) _OptionsMenu.Click -= onOptionsMenuClick;
                                        _OptionsMenu = value;
                                        if ( _OptionsMenu != null )
                                        {
                                                _OptionsMenu.Click += onOptionsMenuClick;
                                                _OptionsMenu.Image = SharedProperties.OptionsMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Wires the about view, which opens through a single server call.
                /// </summary>
                public ToolStripMenuItem AboutMenu
                {
                        get { return _AboutMenu; }
                        set
                        {
                                if (_AboutMenu != value)
                                {
                                        if ( _AboutMenu != null ) _AboutMenu.Click -= onAboutMenuClick;
                                        _AboutMenu = value;
                                        if ( _AboutMenu != null )
                                        {
                                                _AboutMenu.Click += onAboutMenuClick;
                                                _AboutMenu.Image = SharedProperties.AboutMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click handler passes this item's current parent control as the owner of the
                /// help window, so the item is expected to sit on a strip when clicked.
                /// </summary>
                public ToolStripMenuItem HelpMenu
                {
                        get { return _HelpMenu; }
                        set
                        {
                                if (_HelpMenu != value)
                                {
                                        if ( _HelpMenu != null ) _HelpMenu.Click -= onHelpMenuClick;
                                        _HelpMenu = value;
                                        if ( _HelpMenu != null )
                                        {
                                                _HelpMenu.Click += onHelpMenuClick;
                                                _HelpMenu.Image = SharedProperties.HelpMenu;
                                        }
                                }
                        }
                }
                public ToolStripMenuItem SupportMenu
                {
                        get { return _SupportMenu; }
                        set
                        {
                                if (_SupportMenu != value)
                                {
                                        if ( _SupportMenu != null ) _SupportMenu.Click -= onSupportMenuClick;
                                        _SupportMenu = value;
                                        if ( _SupportMenu != null )
                                        {
                                                _SupportMenu.Click += onSupportMenuClick;
                                                _SupportMenu.Image = SharedProperties.SupportMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Reuses the help image rather than an image of its own.
                /// </summary>
                public ToolStripMenuItem GettingStartedMenu
                {
                        get { return _GettingStartedMenu; }
                        set
                        {
                                if (_GettingStartedMenu != value)
                                {
                                        if ( _GettingStartedMenu != null ) _GettingStartedMenu.Click -= onGettingStartedMenuClick;
                                        _GettingStartedMenu = value;
                                        if ( _GettingStartedMenu != null )
                                        {
                                                _GettingStartedMenu.Click += onGettingStartedMenuClick;
                                                _GettingStartedMenu.Image = SharedProperties.HelpMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click shows the registration dialog through ShowRegistrationDlg, which the
                /// host can also call directly.
                /// </summary>
                public ToolStripMenuItem RegisterMenu
                {
                        get { return _RegisterMenu; }
                        set
                        {
                                if (_RegisterMenu != value)
                                {
                                        if ( _RegisterMenu != null ) _RegisterMenu.Click -= onRegisterMenuClick;
                                        _RegisterMenu = value;
                                        if ( _RegisterMenu != null )
                                        {
                                                _RegisterMenu.Click += onRegisterMenuClick;
                                                _RegisterMenu.Image = SharedProperties.RegisterMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Like PronunciationMenu, this reacts to DropDownOpening, so the clipboard-URL
                /// entry is refreshed as the Open submenu appears. If OpenClipboardUrlMenu is
                /// unset, the handler does nothing.
                /// </summary>
                public ToolStripMenuItem OpenMenu
                {
                        get { return _OpenMenu; }
                        set
                        {
                                if (_OpenMenu != value)
                                {
                                        if ( _OpenMenu != null ) _OpenMenu.DropDownOpening -= onOpenMenuClick;
                                        _OpenMenu = value;
                                        if ( _OpenMenu != null )
                                        {
                                                _OpenMenu.DropDownOpening += onOpenMenuClick;
                                                _OpenMenu.Image = SharedProperties.OpenMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click opens a file through a single parameterless server call.
                /// </summary>
                public ToolStripMenuItem OpenFileMenu
                {
                        get { return _OpenFileMenu; }
                        set
                        {
                                if (_OpenFileMenu != value)
                                {
                                        if ( _OpenFileMenu != null ) _OpenFileMenu.Click -= onOpenFileMenuClick;
                                        _OpenFileMenu = value;
                                        if ( _OpenFileMenu != null )
                                        {
                                                _OpenFileMenu.Click += onOpenFileMenuClick;
                                                _OpenFileMenu.Image = SharedProperties.OpenFileMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// The click opens a URL through a single parameterless server call.
                /// </summary>
                public ToolStripMenuItem OpenUrlMenu
                {
                        get { return _OpenUrlMenu; }
                        set
                        {
                                if (_OpenUrlMenu != value)
                                {
                                        if ( _OpenUrlMenu != null ) _OpenUrlMenu.Click -= onOpenUrlMenuClick;
                                        _OpenUrlMenu = value;
                                        if ( _OpenUrlMenu != null )
                                        {
                                                _OpenUrlMenu.Click += onOpenUrlMenuClick;
                                                _OpenUrlMenu.Image = SharedProperties.OpenUrlMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Label, enabled state and tooltip are rewritten each time the Open submenu opens,
                /// so the text set elsewhere is replaced on every opening.
                /// </summary>
                public ToolStripMenuItem OpenClipboardUrlMenu
                {
                        get { return _OpenClipboardUrlMenu; }
                        set
                        {
                                if (_OpenClipboardUrlMenu != value)
                                {
                                        if ( _OpenClipboardUrlMenu != null ) _OpenClipboardUrlMenu.Click -= onOpenClipboardUrlMenuClick;
                                        _OpenClipboardUrlMenu = value;
                                        if ( _OpenClipboardUrlMenu != null )
                                        {
                                                _OpenClipboardUrlMenu.Click += onOpenClipboardUrlMenuClick;
                                                _OpenClipboardUrlMenu.Image = SharedProperties.OpenClipboardUrlMenu;
                                        }
                                }
                        }
                }
                /// <summary>
                /// Replacing the manager does not move tooltips already set through the old one.
                /// Only later refreshes use the new manager.
                /// </summary>
                public IToolTipManager ToolTipManager
                {
                        get { return _ToolTipManager; }
                        set { _ToolTipManager = value; }
                }
		/// <summary>
		/// Must be called before assigning any menu whose setter touches _server. The two
		/// subscriptions here drive setCommandEnabledStates and the cancel and auto-add refreshes.
		/// Dispose(true) removes both, and calling initialise twice would add each handler twice,
		/// so pair each call with one Dispose.
		/// </summary>
		public void initialise()
		{
			_server = Text2GoLocalServer.Instance;
			_server.RemoteServerConnectionStateChanged += onRemoteServerConnectionStateChanged;
			_server.CurrentDocChanged += onCurrentDocChanged;
		}
                // Use C# destructor syntax for finalization code.
                // This destructor will run only if the Dispose method
                // does not get called.
                // It gives your base class the opportunity to finalize.
                // Do not provide destructors in types derived from this class.
                // Do not re-create Dispose clean-up code here.
                // Calling Dispose(false) is optimal in terms of
                // readability and maintainability.
		~Text2GoCommonController()
		{
			// Passing false skips the whole unhook block, so finalization only marks the object
			// disposed and touches no menu or server object.
			Dispose(false);
		}
                /// <summary>
                /// Guards Dispose so that a second call, or the finalizer after an explicit
                /// Dispose, does nothing.
                /// </summary>
                private Boolean _Disposed = false;
                // Dispose(bool isDisposing) executes in two distinct scenarios.
                // If disposing equals true, the method has been called directly
                // or indirectly by a user's code. Managed and unmanaged resources
                // can be disposed.
                // If disposing equals false, the method has been called by the
                // runtime from inside the finalizer and you should not reference
                // other objects. Only unmanaged resources can be disposed.
		protected virtual void Dispose(bool isDisposing)
		{
			// Check to see if Dispose has already been called.
			if(!_Disposed)
			{
				// Setting each property to null runs its setter's unhook branch, removing every
				// menu and server handler that setter attached. A property that was never assigned
				// is already null, so the setter's inequality guard skips it.
				if (isDisposing) {
                                        VoiceMenu = null;
                                        AutoAddMenu = null;
                                        AutoSpeakMenu = null;
                                        PlayListMenu = null;
                                        ViewEditMenu = null;
                                        ClearAllMenu = null;
                                        ClearLastMenu = null;
                                        SpeakAllMenu = null;
                                        StopSpeakingMenu = null;
                                        CancelMenu = null;
                                        ShowStatusMenu = null;
                                        PronunciationMenu = null;
                                        CheckClipboardMenu = null;
                                        CheckCurrentDocMenu = null;
                                        CheckExistingDocsMenu = null;
                                        EditCorrectionsMenu = null;
                                        DictionariesMenu = null;
                                        CleanupRulesMenu = null;
                                        OptionsMenu = null;
                                        AboutMenu = null;
                                        HelpMenu = null;
                                        SupportMenu = null;
                                        GettingStartedMenu = null;
                                        RegisterMenu = null;
                                        OpenMenu = null;
                                        OpenFileMenu = null;
                                        OpenUrlMenu = null;
                                        OpenClipboardUrlMenu = null;
                                        // These two removals mirror the subscriptions made in
                                        // initialise and run after all the menu properties have
                                        // been released.
                                        _server.RemoteServerConnectionStateChanged -= onRemoteServerConnectionStateChanged;
                                        _server.CurrentDocChanged -= onCurrentDocChanged;
                                }
				// Indicate that this object's resources have been disposed
				_Disposed = true;
			}
		}
		#region IDisposable Members
		// Implement IDisposable.
		// Do not make this method virtual.
		// A derived class should not be able to override this method.
		public void Dispose()
		{
			Dispose(true);
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}
		#endregion
                /// <summary>
                /// Returning null gives this object an infinite lease under .NET Remoting. It is
                /// not disconnected for inactivity while a remote client holds a reference.
                /// </summary>
                public override object InitializeLifetimeService()
                {
                        return null;
                }
                #region Menu and command handlers
                /// <summary>
                /// Relies on the item's text being exactly the voice name as returned by
                /// VoiceNames. CheckOnClick has already toggled the check mark, and if the server
                /// then raises CurrentVoiceChanged, every check is reset to match the server's
                /// current voice.
                /// </summary>
                private void onVoiceMenuItemClick( object sender, EventArgs e )
                {
                        ToolStripMenuItem item = sender as ToolStripMenuItem;
                        _server.CurrentVoiceName = item.Text;
                }
                /// <summary>
                /// Rebuilds only when the submenu is empty, as on the first opening, or when
                /// RegistryUtilities.HasNewVoiceBeenInstalled is true. Otherwise the existing items
                /// and their handlers are reused unchanged.
                /// </summary>
                private void onVoiceMenuDropDownOpening( object sender, EventArgs e )
                {
                        if ( _VoiceMenu.DropDownItems.Count == 0 || RegistryUtilities.HasNewVoiceBeenInstalled )
				populateVoiceMenuItem();
                }
                /// <summary>
                /// Builds all items into a list first, then clears the submenu and adds them in one
                /// AddRange, so it is never left half-filled. For example, three voice names give
                /// three checkable items, and the one equal to CurrentVoiceName is checked. An
                /// empty name list leaves the submenu empty, so the next opening rebuilds again.
                /// </summary>
                private void populateVoiceMenuItem()
                {
                        List<String> names = _server.VoiceNames;
                        List<ToolStripMenuItem> menuItems = new List<ToolStripMenuItem>( names.Count );
                        ToolStripMenuItem menuItem;
                        foreach ( String name in names )
                        {
                                menuItem = new ToolStripMenuItem( name );
                                menuItem.CheckOnClick = true;
                                menuItem.Click += onVoiceMenuItemClick;
                                menuItems.Add( menuItem );
                        }
                        _VoiceMenu.DropDownItems.Clear();
                        _VoiceMenu.DropDownItems.AddRange( menuItems.ToArray() );
                        updateVoiceMenuItemSelection();
                }
                /// <summary>
                /// Compares each item's text with the current name using ordinal string equality.
                /// Only items with exactly that text are checked, and none are if the current voice
                /// is not listed. The foreach casts every entry to ToolStripMenuItem, so only such
                /// items may be placed in this submenu.
                /// </summary>
                private void updateVoiceMenuItemSelection()
                {
                        String name = _server.CurrentVoiceName;
                        foreach ( ToolStripMenuItem menuItem in _VoiceMenu.DropDownItems )
                                menuItem.Checked = menuItem.Text == name;
                }
                private void onCurrentVoiceChanged( object sender, EventArgs e )
                {
                        updateVoiceMenuItemSelection();
                }
                /// <summary>
                /// Decides whether the playlist submenu can be kept as it is. Counts must match
                /// first: 3 menu items against 4 playlists returns false at once. The entries are
                /// then walked in step, and any non-separator position whose menu item Text differs
                /// from the playlist Name returns false. Separator positions are not compared, and
                /// plIndex always equals i.
                /// </summary>
                private static bool menuItemsMatchPlayLists( ToolStripItemCollection menuItems, List<PlayList> playlists )
                {
                        if ( menuItems.Count != playlists.Count )
                                return false;
                        for ( int i = 0, plIndex = 0; i < menuItems.Count; i++ )
                        {
                                if ( (playlists[plIndex].Type != PlayListType.Text2GoSeparator) && (menuItems[i].Text != playlists[plIndex].Name) )
                                        return false;
                                plIndex++;
                        }
                        return true;
                }
                /// <summary>
                /// Runs each time the submenu opens. It fetches the playlist list from the server
                /// and rebuilds only when menuItemsMatchPlayLists reports a difference; otherwise
                /// the existing entries stay. The check marks are set anew each time, as clicking the
                /// current list unchecks its entry and the server reports no change.
                /// </summary>
                private void onPlayListMenuDropDownOpening( object sender, EventArgs e )
                {
                        List<PlayList> playlists = _server.Text2GoPlayListNames;
                        if ( ! menuItemsMatchPlayLists( PlayListMenu.DropDownItems, playlists ) )
                        {
                                List<ToolStripItem> menuItems = new List<ToolStripItem>( playlists.Count );
                                foreach ( PlayList pl in playlists )
                                {
                                        // Each playlist type maps to one kind of entry. Separators
                                        // become ToolStripSeparator, headings become disabled
                                        // labels with no Tag, and the rest become clickable items
                                        // that carry their PlayList in Tag for the click handlers.
                                        if ( pl.Type == PlayListType.Text2GoSeparator )
                                                menuItems.Add( new ToolStripSeparator() );
                                        else if ( pl.Type == PlayListType.Text2GoHeading )
                                        {
                                                ToolStripMenuItem h = new ToolStripMenuItem( pl.Name );
                                                h.Enabled = false;
                                                menuItems.Add( h );
                                        }
                                        else
                                        {
                                                ToolStripMenuItem item = new ToolStripMenuItem( pl.Name );
                                                item.Tag = pl;
                                                // Type is treated as bit flags. Any entry with the
                                                // New bit set opens the new-playlist dialog instead
                                                // of selecting a list, and it is not made checkable.
                                                if ( (pl.Type & PlayListType.New) != 0 )
                                                        item.Click += onNewPlayListClick;
                                                else
                                                {
                                                        item.CheckOnClick = true;
                                                        item.Click += onPlayListMenuItemClick;
                                                }
                                                menuItems.Add( item );
                                        }
                                }
                                _PlayListMenu.DropDownItems.Clear();
                                _PlayListMenu.DropDownItems.AddRange( menuItems.ToArray() );
                        }
                        updatePlayListMenuItemSelection();
                }
                /// <summary>
                /// The PlayList stored in Tag during the rebuild is handed to the server.
                /// CurrentPlayListName takes the PlayList object itself, not a string.
                /// </summary>
                private void onPlayListMenuItemClick( object sender, EventArgs e )
                {
                        ToolStripMenuItem item = sender as ToolStripMenuItem;
                        _server.CurrentPlayListName = item.Tag as PlayList;
                }
                /// <summary>
                /// Masks the tagged entry's type down to the text-only and audio-only mask bits,
                /// dropping New and any other flag, so the dialog and the new playlist get only the
                /// list kind. A cancelled dialog does nothing. If createNewPlayList returns null,
                /// the current playlist is left unchanged.
                /// </summary>
                private void onNewPlayListClick( object sender, EventArgs e )
                {
                        ToolStripMenuItem item = sender as ToolStripMenuItem;
                        PlayList pl = item.Tag as PlayList;
			PlayListType listType = pl.Type & (PlayListType.TextOnlyListMask | PlayListType.AudioOnlyListMask);
                        using ( NewPlayListDlg dlg = new NewPlayListDlg( listType ) )
                        {
                                if ( dlg.ShowDialog() == DialogResult.OK )
                                {
                                        PlayList newPlayList = _server.createNewPlayList( new PlayList( dlg.PlayListName, listType ) );
                                        if (newPlayList != null)
                                                _server.CurrentPlayListName = newPlayList;
                                }
                        }
                }
                /// <summary>
                /// Uses "as" so separators are skipped. Every other entry is checked when its Tag
                /// compares equal, using ==, to the server's current playlist.
                /// </summary>
                private void updatePlayListMenuItemSelection()
                {
                        PlayList currentPlayList = _server.CurrentPlayListName;
                        foreach ( ToolStripItem menuItem in PlayListMenu.DropDownItems )
                        {
                                ToolStripMenuItem tsMenuItem = menuItem as ToolStripMenuItem;
                                if ( tsMenuItem != null )
                                        tsMenuItem.Checked = ((tsMenuItem.Tag as PlayList) == currentPlayList);
                        }
                }
                private void onCurrentPlayListChanged( object sender, EventArgs e )
                {
                        updatePlayListMenuItemSelection();
                }
                /// <summary>
                /// A connection change can alter processing state, document presence and the
                /// auto-add setting at once, so all three refreshes run. The auto-speak item and
                /// the speech labels are not refreshed here.
                /// </summary>
                private void onRemoteServerConnectionStateChanged( object sender, EventArgs e )
                {
			setCancelMenuEnabledState();
			setCommandEnabledStates();
			setAutoAddMenuCmdState();
                }
                private void onCurrentDocChanged( object sender, EventArgs e )
                {
                        setCommandEnabledStates();
                }
                /// <summary>
                /// Enables the five document commands exactly when the server reports a current
                /// document. Each gets a tooltip built from the current document text with a limit
                /// argument of 120, except ClearLast, which previews the last text added. Unset
                /// items are skipped, so any subset can be attached.
                /// </summary>
                private void setCommandEnabledStates()
                {
                        bool itemSelected = _server.IsCurrentDocPresent;
                        string tip = StringUtilities.getStartAndEndOfTextBlock( _server.CurrentDocumentText, 120 );
                        if ( _ViewEditMenu != null )
                        {
                                _ViewEditMenu.Enabled = itemSelected;
                                _ToolTipManager.setToolTip( _ViewEditMenu, tip );
                        }
                        if ( _ClearAllMenu != null )
                        {
                                _ClearAllMenu.Enabled = itemSelected;
                                _ToolTipManager.setToolTip( _ClearAllMenu, tip );
                        }
                        if ( _ClearLastMenu != null )
                        {
                                _ClearLastMenu.Enabled = itemSelected;
                                string tip2 = StringUtilities.getStartAndEndOfTextBlock( _server.CurrentDocumentLastTextAdded, 120 );
                                _ToolTipManager.setToolTip( _ClearLastMenu, tip2 );
                        }
                        if ( _SpeakAllMenu != null )
                        {
                                _SpeakAllMenu.Enabled = itemSelected;
                                _ToolTipManager.setToolTip( _SpeakAllMenu, tip );
                        }
                        if ( _CheckCurrentDocMenu != null )
                        {
                                _CheckCurrentDocMenu.Enabled = itemSelected;
                                _ToolTipManager.setToolTip( _CheckCurrentDocMenu, tip );
                        }
                }
                private void onViewEditMenuClick( object sender, EventArgs e )
                {
                        _server.viewEditCurrentDocument();
                }
                private void onClearAllMenuClick( object sender, EventArgs e )
                {
                        _server.clear();
                }
                private void onClearLastMenuClick( object sender, EventArgs e )
                {
                        _server.clearLastText();
                }
                /// <summary>
                /// One item serves three actions, chosen from server state. Speaking and paused
                /// resumes, speaking and not paused pauses, and not speaking starts reading the
                /// current document text with the current document's LocationUrl. Null or empty
                /// document text starts nothing.
                /// </summary>
                private void onSpeakAllMenuClick( object sender, EventArgs e )
                {
                        if (_server.IsSpeaking)
                        {
                                if (_server.IsPaused)
                                {
                                        _server.ResumeSpeaking();
                                }
                                else
                                {
                                        _server.PauseSpeaking();
                                }
                        }
                        else
                        {
                                string text = _server.CurrentDocumentText;
                                if (!String.IsNullOrEmpty(text))
                                        _server.speakText(text, _server.CurrentDoc.LocationUrl);
                        }
                }
                /// <summary>
                /// Nothing in this class calls this method, so the host must call it after speech
                /// starts, stops, pauses or resumes. The stop item is enabled only while speaking.
                /// The speak item shows Resume when paused, Pause when speaking and not paused, and
                /// Speak All otherwise.
                /// </summary>
                public void updateSpeechMenuCmdStates()
                {
                        bool is_speaking = _server.IsSpeaking;
                        if ( _StopSpeakingMenu != null )
                                _StopSpeakingMenu.Enabled = is_speaking;
                        if ( _SpeakAllMenu != null )
                        {
                                bool paused = _server.IsPaused;
                                if (paused || !is_speaking)
                                {
                                        _SpeakAllMenu.Image = paused ? SharedProperties.StartOrResumeSpeech : SharedProperties.SpeakAllMenu;
                                        _SpeakAllMenu.Text = paused ? "Controls.Menu.Item.ResumeSpeaking" : "Controls.Menu.Item.SpeakAll";
                                }
                                else
                                {
                                        _SpeakAllMenu.Image = SharedProperties.PauseSpeech;
                                        _SpeakAllMenu.Text = "Controls.Menu.Item.PauseSpeaking";
                                }
                        }
                }
                /// <summary>
                /// Stops speech through cancelSpeaking, which is separate from the general cancel
                /// used by the cancel item.
                /// </summary>
                private void onStopSpeakingMenuClick( object sender, EventArgs e )
                {
                        _server.cancelSpeaking();
                }
                /// <summary>
                /// The single place that maps IsProcessing onto the cancel item. It is shared by
                /// the CancelMenu setter, the connection handler and the three audio event
                /// handlers, and does nothing while no cancel item is attached.
                /// </summary>
                private void setCancelMenuEnabledState()
                {
                        if (_CancelMenu != null)
                                _CancelMenu.Enabled = _server.IsProcessing;
                }
                private void onCancelMenuClick( object sender, EventArgs e )
                {
                        _server.cancel();
                }
                /// <summary>
                /// The begin, complete and export-complete handlers all re-read IsProcessing rather
                /// than setting a fixed value. The item therefore reflects whatever the server
                /// reports at that moment instead of assuming that begin means enabled and complete
                /// means disabled.
                /// </summary>
                private void onText2AudioBegin( object sender, EventArgs e )
                {
                        setCancelMenuEnabledState();
                }
                private void onText2AudioComplete( object sender, EventArgs e )
                {
                        setCancelMenuEnabledState();
                }
                private void onTrackExportComplete( object sender, EventArgs e )
                {
                        setCancelMenuEnabledState();
                }
                /// <summary>
                /// Public so the host can open the status view on any tab. It does nothing before
                /// initialise has set _server.
                /// </summary>
                public void viewStatus( StatusTabPage initialTabPage )
                {
                        if ( _server != null )
                                _server.viewStatus( initialTabPage );
                }
                private void onShowStatusMenuClick( object sender, EventArgs e )
                {
                        viewStatus( StatusTabPage.Speaking );
                }
                private void onOptionsMenuClick( object sender, EventArgs e )
                {
                        _server.editOptions();
                }
                private void onAboutMenuClick( object sender, EventArgs e )
                {
                        _server.viewAbout();
                }
                /// <summary>
                /// Opens the help file named by FileUtilities with the table-of-contents navigator.
                /// The given string is passed as the navigator parameter, and this item's current
                /// parent control is the owner.
                /// </summary>
                private void onHelpMenuClick( object sender, EventArgs e )
                {
                        Help.ShowHelp( _HelpMenu.GetCurrentParent(), FileUtilities.Text2GoHelpFilename, HelpNavigator.TableOfContents, "File.Help.URL.Setup" );
                }
                /// <summary>
                /// Hands off entirely to EventLogUtilities.SendSupportEmail, and nothing in this
                /// class depends on the outcome.
                /// </summary>
                private void onSupportMenuClick( object sender, EventArgs e )
                {
			EventLogUtilities.SendSupportEmail();
                }
                /// <summary>
                /// Passes the string to Process.Start, which asks the shell to open it. No
                /// exception is caught here, so a failure to start propagates out of the click
                /// handler.
                /// </summary>
                private void onGettingStartedMenuClick( object sender, EventArgs e )
                {
                        System.Diagnostics.Process.Start( Text2GoUrls.GettingStartedPage );
                }
                private void onRegisterMenuClick( object sender, EventArgs e )
                {
			ShowRegistrationDlg();
                }
		/// <summary>
		/// Public so the host can show registration outside the menu. ShowDialog blocks until the
		/// dialog closes. The trial-voice removal call then runs with both arguments true, whatever
		/// result the dialog returned.
		/// </summary>
		public void ShowRegistrationDlg()
		{
                        RegisterLicenseDlg dlg = new RegisterLicenseDlg( _server );
                        dlg.ShowDialog();
			_server.RemoveTrialVoicesOnCompletionOfTrialPeriod(true, true);
		}
                /// <summary>
                /// Runs as the Open submenu opens. When TextSource.Url is non-empty, the item is
                /// enabled, labelled through string.Format with the URL's host name, and given the
                /// full URL as its tooltip. Otherwise it is disabled, with fixed no-URL text and
                /// tooltip. The host name is computed only when a URL exists.
                /// </summary>
                private void onOpenMenuClick( object sender, EventArgs e )
                {
                        if ( _OpenClipboardUrlMenu != null )
                        {
                                string url = TextSource.Url;
                                string s = string.Empty;
                                if (!string.IsNullOrEmpty(url))
                                        s = string.Format(Properties.Resources.ResourceManager.GetString("Controls.Menu.Item.Open.Clipboard.URL.Value"), StringUtilities.GetHostNameFromURL(url));
                                if (!string.IsNullOrEmpty(url))
                                {
                                        _OpenClipboardUrlMenu.Enabled = true;
                                        _OpenClipboardUrlMenu.Text = s;
                                        _ToolTipManager.setToolTip(_OpenClipboardUrlMenu, url);
                                }
                                else
                                {
                                        _OpenClipboardUrlMenu.Enabled = false;
                                        _OpenClipboardUrlMenu.Text = "Controls.Menu.Item.Open.Clipboard.URL.NoUrl";
                                        _ToolTipManager.setToolTip(_OpenClipboardUrlMenu, "Controls.Menu.Item.Open.Clipboard.URL.ToolTip.NoSel");
                                }
                        }
                }
                /// <summary>
                /// The file, URL and clipboard-URL commands each make one parameterless server
                /// call. This class keeps no state about what was opened.
                /// </summary>
                private void onOpenFileMenuClick( object sender, EventArgs e )
                {
                        _server.OpenFile();
                }
                private void onOpenUrlMenuClick( object sender, EventArgs e )
                {
                        _server.OpenUrl();
                }
                private void onOpenClipboardUrlMenuClick( object sender, EventArgs e )
                {
			_server.OpenUrlInClipboard();
                }
		/// <summary>
		/// Dictionaries and cleanup rules each open through one server call with no arguments.
		/// </summary>
		private void onDictionariesMenuClick( object sender, EventArgs e )
		{
			_server.viewDictionaries();
		}
		private void onCleanupRulesMenuClick( object sender, EventArgs e )
		{
			_server.viewCleanupRules();
		}
                /// <summary>
                /// Despite its name, this runs on DropDownOpening of the pronunciation submenu, not
                /// on a click.
                /// </summary>
                private void onPronunciationMenuClick( object sender, EventArgs e )
                {
                        updateCheckPronunciationMenuCmdStates();
                }
                /// <summary>
                /// Public so the host can refresh it too. The check-clipboard item is enabled only
                /// when TextSource reports text. With text, its tooltip is a lead-in string
                /// followed by the text passed to getStartAndEndOfTextBlock with 120. Without text,
                /// it is a fixed no-selection string.
                /// </summary>
                public void updateCheckPronunciationMenuCmdStates()
                {
                        if ( _CheckClipboardMenu != null )
                        {
                                bool enabled = TextSource.IsTextAvailable;
                                _CheckClipboardMenu.Enabled = enabled;
                                _CheckClipboardMenu.ToolTipText = enabled ? "Controls.Menu.Item.Check.Pronunciation.Clipboard.ToolTip.LeadIn" + StringUtilities.getStartAndEndOfTextBlock(TextSource.Text, 120 ) : "Controls.Menu.Item.Check.Pronunciation.Clipboard.ToolTip.NoSel";
                        }
                }
                /// <summary>
                /// Re-reads TextSource.Text at click time rather than relying on the enabled state
                /// computed when the submenu opened. Null or empty text skips the check, and the
                /// second argument is passed as null.
                /// </summary>
                private void onCheckClipboardMenuClick( object sender, EventArgs e )
                {
                        string text = TextSource.Text;
                        if ( ! String.IsNullOrEmpty(text) )
                                _server.checkPronunciation( text, null );
                }
                /// <summary>
                /// Nothing happens when there is no current document.
                /// </summary>
                private void onCheckCurrentDocMenuClick( object sender, EventArgs e )
                {
                        Text2GoDoc doc = _server.CurrentDoc;
                        if (doc != null)
                                _server.checkDocPronunciation( doc, null );
                }
                /// <summary>
                /// Existing documents are checked from the status view, which opens on its
                /// pronunciation tab.
                /// </summary>
                private void onCheckExistingDocsMenuClick( object sender, EventArgs e )
                {
                        viewStatus( StatusTabPage.Pronunciation );
                }
                /// <summary>
                /// Uses the list overload of checkDocPronunciation with an empty list, so the call
                /// carries no documents.
                /// </summary>
                private void onEditCorrectionsMenuClick( object sender, EventArgs e )
                {
                        _server.checkDocPronunciation( new List<Text2GoDoc>(), null );
                }
                /// <summary>
                /// Toggles by reading and then writing the server setting. The item's label changes
                /// here only indirectly, when the server raises
                /// IsAutoAddFromClipboardEnabledChanged and onAutoAddEnabledChanged runs.
                /// </summary>
                private void onAutoAddMenuClick( object sender, EventArgs e )
                {
                        _server.IsAutoAddFromClipboardEnabled = !_server.IsAutoAddFromClipboardEnabled;
                }
                /// <summary>
                /// Toggles the auto-speak setting the same way. The item reflects the change only
                /// after onAutoAddEnabledChanged runs, since that handler is the only caller of
                /// setAutoSpeakMenuCmdState in this class.
                /// </summary>
                private void onAutoSpeakMenuClick( object sender, EventArgs e )
                {
                        _server.IsAutoSpeakFromClipboardEnabled = !_server.IsAutoSpeakFromClipboardEnabled;
                }
                /// <summary>
                /// Refreshes both items because the auto-speak item has no change event of its own
                /// in this class.
                /// </summary>
                private void onAutoAddEnabledChanged( object sender, EventArgs e )
                {
                        setAutoAddMenuCmdState();
                        setAutoSpeakMenuCmdState();
                }
                /// <summary>
                /// Chooses the label, image and tooltip from the server's current flag, replacing
                /// the generic tooltip and disabled image set when the item was attached. Does
                /// nothing when no item is attached.
                /// </summary>
                private void setAutoAddMenuCmdState()
                {
                        if (_AutoAddMenu != null)
                        {
                                if (_server.IsAutoAddFromClipboardEnabled)
                                {
                                        _AutoAddMenu.Text = "Controls.Menu.Item.AutoAdd.Text.On";
                                        _AutoAddMenu.Image = SharedProperties.AutoAddFromClipboard;
                                        _ToolTipManager.setToolTip(_AutoAddMenu, "Controls.Menu.Item.AutoAdd.On.ToolTip");
                                }
                                else
                                {
                                        _AutoAddMenu.Text = "Controls.Menu.Item.AutoAdd.Text.Off";
                                        _AutoAddMenu.Image = SharedProperties.AutoAddFromClipboardDisabled;
                                        _ToolTipManager.setToolTip(_AutoAddMenu, "Controls.Menu.Item.AutoAdd.Off.ToolTip");
                                }
                        }
                }
                /// <summary>
                /// Mirrors setAutoAddMenuCmdState for the auto-speak flag, switching label, image
                /// and tooltip between their On and Off variants.
                /// </summary>
                private void setAutoSpeakMenuCmdState()
                {
                        if ( _AutoSpeakMenu != null)
                        {
                                if (_server.IsAutoSpeakFromClipboardEnabled)
                                {
                                        _AutoSpeakMenu.Text = "Controls.Menu.Item.AutoSpeak.Text.On";
                                        _AutoSpeakMenu.Image = SharedProperties.AutoSpeakFromClipboard;
                                        _ToolTipManager.setToolTip(_AutoSpeakMenu, "Controls.Menu.Item.AutoSpeak.On.ToolTip");
                                }
                                else
                                {
                                        _AutoSpeakMenu.Text = "Controls.Menu.Item.AutoSpeak.Text.Off";
                                        _AutoSpeakMenu.Image = SharedProperties.AutoSpeakFromClipboardDisabled;
                                        _ToolTipManager.setToolTip(_AutoSpeakMenu, "Controls.Menu.Item.AutoSpeak.Off.ToolTip");
                                }
                        }
                }
                #endregion
        }
}
