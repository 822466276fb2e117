/*
 * Drives the loading overlay from bus messages. InitializedMessage advances the progress bar, and
 * AllInitializedMessage fills it and completes any hide request that is still pending.
 * ShowLoadingScreenMessage resets the screen and picks the label text, while
 * HideLoadingScreenMessage closes it, or shows a skip button when an intro is queued. Each frame,
 * Update plays a two-part intro theme and merges the tip title into the tip text. An animated run
 * of dots trails the label for as long as the object stays active.
 */
using System.Collections;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using Alvario.Scripts.UI;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Modules.Settings;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Sound;

namespace GalsaNia.Quatatia.Modules.Windows.Scripts
{
	public class LoadingScreen : MonoBehaviour
	{
		private bool _allInitialized;
		IMessageBus _bus;
		bool _doHide;
		IInstanceManager _instanceManager;
		ILocalization _loca;
		ISettingsManager _settings;
		User.IUserManager _user;
		string _userNameOverride;
		string _messageOverride;
		public float DotDelay;
		public int DotCount = 3;
		public Text Label;
		public Text TipLabel;
		public Text TipTitle;
		public Text VersionText;
		public Fillbar LoadingBar;
		public List<GameObject> LoadingImages;
		public AudioSource AudioSource;
		public Button SkipButton;
		public Text SkipButtonLabel;
		private bool _playIntroP1;
		private bool _playingIntroP1;
		private bool _showIntro;
		/// <summary>
		/// Expected number of InitializedMessages. The bar shows _alreadyInitialized divided by
		/// this, so 10 messages give 10/40 = 0.25.
		/// </summary>
		const float INITIALIZEABLEOBJECTS = 40.0f;
		int _alreadyInitialized;
		ISoundManager _soundManager;
		int _currentIndex;

		void Awake ()
		{
			var serviceLocator = ServiceLocator.Instance;
			_bus = serviceLocator.GetService<IMessageBus>();
			_user = serviceLocator.GetService<User.IUserManager>();
			_loca = serviceLocator.GetService<ILocalization>();
			_settings = serviceLocator.GetService< ISettingsManager>();
			_instanceManager = serviceLocator.GetService<IInstanceManager>();
			_soundManager = serviceLocator.GetService<ISoundManager>();
			_playIntroP1 = true;
			// Subscribing in Awake lets messages published before the first frame still reach this
			// screen.
			_bus.Subscribe<AllInitializedMessage>( OnAllInitialized );
			_bus.Subscribe<ShowLoadingScreenMessage>( OnShow );
			_bus.Subscribe<HideLoadingScreenMessage>( OnHide );
			_bus.Subscribe<ShowIntroMessage>( OnShowIntro );
			_bus.Subscribe<InitializedMessage>( OnInitialized );

			LoadingBar.Value = 0f;
			var versionDict = new Dictionary<string, string>() { { "version", Application.version } };
			// Shows the application version through the "version" placeholder of the localized
			// string.
			_loca.GetStringLazyInit( VersionText, label => label.text, "settings_game_version", versionDict );
			StartCoroutine( DisplayDots() );
			if( Label != null )
				StartCoroutine( WaitForUserName() );
		}

		void OnInitialized( InitializedMessage initializedMessage )
		{
			_alreadyInitialized++;
			LoadingBar.Value = _alreadyInitialized / INITIALIZEABLEOBJECTS;
		}

		/// <summary>
		/// Clears the intro flag so that OnHide deactivates the screen, provided initialization is
		/// done and no switch is running. It also cancels any pending image rotation, announces the
		/// hide and resets the rotation index.
		/// </summary>
		public void SkipIntro()
		{
			_showIntro = false;
			OnHide( null );
			CancelInvoke( "ShowLoadingImage" );
			_bus.Publish( new OnHideLoadingScreenMessage( this ) );
			_currentIndex = 0;
		}


		void OnShowIntro(ShowIntroMessage msg)
		{
			_showIntro = true;
		}


		/// <summary>
		/// Shows only the image at _currentIndex and reschedules itself every 6 seconds until the
		/// last image is shown. With 3 images, indexes 0 and 1 reschedule, index 2 (2 &gt; 3-2)
		/// stops, and the index ends at 3.
		/// </summary>
		void ShowLoadingImage()
		{
			for( int i = 0; i < LoadingImages.Count; ++i )
			{
				if( i == _currentIndex )
				{
					LoadingImages[i].SetActive( true );
				}
				else
				{
					LoadingImages[i].SetActive( false );
				}
			}

			if( _currentIndex <= LoadingImages.Count - 2 )
				Invoke( "ShowLoadingImage", 6.0f );
			_currentIndex++;
		}


		/// <summary>
		/// Intro music state machine. While part 1 is pending and nothing is playing, it keeps
		/// requesting part 1 without looping. Once playback starts, the flags move to "playing part
		/// 1", and when that ends part 2 starts looping. If sound is disabled, neither track is
		/// started.
		/// </summary>
		void Update()
		{
			if ( _playIntroP1 && AudioSource.isPlaying == false && _settings.Settings != null && _settings.Settings.SoundEnabled )
			{
				AudioSource.loop = false;
				_soundManager.PlaySound("Introtheme_p1", AudioSource);
			}
			else if ( _playIntroP1 && AudioSource.isPlaying )
			{
				_playIntroP1 = false;
				_playingIntroP1 = true;
			}
			else if ( _playingIntroP1 && AudioSource.isPlaying == false && _settings.Settings != null && _settings.Settings.SoundEnabled )
			{
				_playingIntroP1 = false;
				AudioSource.loop = true;
				_soundManager.PlaySound("Introtheme_p2", AudioSource);
			}

			RefreshTip();
		}
		/// <summary>
		/// Completes a hide that was requested before initialization finished, so hide and
		/// all-initialized can arrive in either order.
		/// </summary>
		void OnAllInitialized( AllInitializedMessage message )
		{
			_allInitialized = true;
			LoadingBar.Value = 1f;
			if( _doHide )
				OnHide( null );
		}

		private IEnumerator DisplayDots()
		{
			var i = 0;
			while(gameObject.activeInHierarchy)
			{
				// Strips the trailing dots and spaces, then appends i dots and DotCount - i
				// spaces, keeping the width fixed. With DotCount 3, i cycles 0, 1, 2, 3, 0.
				Label.text = Label.text.TrimEnd( ' ', '.' ) + new string( '.', i ) + new string( ' ', DotCount - i );
				if( i < DotCount )
					i++;
				else
					i = 0;
				yield return new WaitForSeconds( DotDelay );
			}
		}

		/// <summary>
		/// Returns DotCount spaces, used as the initial "dots" placeholder so the label starts at
		/// its full width.
		/// </summary>
		private string GetDotSpaces()
		{
			var result = string.Empty;
			for( int i = 0; i < DotCount; i++ )
			{
				result += " ";
			}
			return result;
		}

		IEnumerator WaitForUserName()
		{
			// Polls once per frame until both the user and the settings exist, or an override name
			// makes them unnecessary.
			while( ( _user.User == null || _settings.Settings == null ) && string.IsNullOrEmpty( _userNameOverride ) )
				yield return null;
			
			SetTip();
			SetUserName();
		}

		private void SetUserName()
		{
			var dict = new Dictionary<string, string>();
			if( !string.IsNullOrEmpty( _userNameOverride ) )
				dict.Add( "user", _userNameOverride );
			dict.Add( "dots", GetDotSpaces() );
			// Only an override name makes the dictionary hold two entries. That selects
			// "game_module_load_park_username" and otherwise "game_module_load_park".
			var locaKey = "game_module_load_park" + ( dict.Count > 1 ? "_username" : string.Empty );
			// A message supplied with ShowLoadingScreenMessage replaces the key entirely.
			if( !string.IsNullOrEmpty(_messageOverride) )
				locaKey = _messageOverride;

			_loca.GetStringLazyInit( Label, label => label.text, locaKey, dict );
		}

		/// <summary>
		/// The hide request is always recorded, but it only takes effect once initialization is
		/// done and the instance manager is not switching. Otherwise OnAllInitialized repeats it
		/// later.
		/// </summary>
		void OnHide(HideLoadingScreenMessage obj)
		{
			_doHide = true;

			if( _allInitialized && _instanceManager.Switching == false )
			{
				// With an intro queued, the screen stays up and offers the skip button, whose
				// SkipIntro performs the actual hide.
				if(_showIntro)
				{
					SetButtonText(null);
					SkipButton.gameObject.SetActive( true );
					Label.gameObject.SetActive( false );
				}
				else
				{
					GalsaNia.Core.Utils.Logger.Log("Hide LoadingScreen time: " + Time.realtimeSinceStartup, GalsaNia.Core.Utils.LogLevel.Debug);
					gameObject.SetActive( false );
					_bus.Publish( new LoadingScreenHiddenMessage( this ) );
				}
			}
		}

		/// <summary>
		/// Resets progress and any earlier hide request so the screen can be reused. The message's
		/// name and text override the label until the next show.
		/// </summary>
		void OnShow( ShowLoadingScreenMessage obj )
		{
			SetButtonText(obj.UserName);
			SkipButton.gameObject.SetActive( false );
			LoadingBar.Value = 0f;
			_alreadyInitialized = 0;
			_doHide = false;
			_userNameOverride = obj.UserName;
			_messageOverride = obj.Message;

			gameObject.SetActive( true );
			if( Label != null )
			{
				Label.gameObject.SetActive( true );
				if( ( _user.User == null || _settings.Settings == null ) && string.IsNullOrEmpty( _userNameOverride ) )
					StartCoroutine( WaitForUserName() );
				else
				{
					SetTip();
					SetUserName();
				}
			}
		}


		/// <summary>
		/// A friend name means the screen is loading a friend's park, so the button reads "visit
		/// friend" instead of "start game".
		/// </summary>
		private void SetButtonText(string friendName)
		{
			if( string.IsNullOrEmpty( friendName ) )
				SkipButtonLabel.text = Loca.Get( "button_start_game" );
			else
				SkipButtonLabel.text = Loca.Get( "button_visit_friend" );
		}

		private void SetTip()
		{
			// The integer Random.Range excludes its upper bound, giving 1–12. D3 pads the number,
			// so 7 becomes "loading_tip_007".
			var rand = Random.Range( 1, 13 );
			var key = "loading_tip_" + rand.ToString( "D3" );
			_loca.GetStringLazyInit( TipTitle, label => label.text, "loading_tip_title" );
			_loca.GetStringLazyInit( TipLabel, label => label.text, key );
		}

		private void RefreshTip()	// It is required to prevent "Tip.." when the tip_text is applied before the tip_title because of the localization
		{
			if( TipTitle.gameObject.activeSelf )
			{
				TipTitle.gameObject.SetActive( false );
			}

			// The StartsWith check stops the title from being prepended again on every frame.
			if( !string.IsNullOrEmpty( TipTitle.text ) && !string.IsNullOrEmpty( TipLabel.text ) && !TipLabel.text.StartsWith( TipTitle.text ) )
				TipLabel.text = string.Format( "{0} {1}", TipTitle.text, TipLabel.text );
		}
	}

	/// <summary>
	/// Published by SkipIntro when the player skips the intro.
	/// </summary>
	public class OnHideLoadingScreenMessage : MessageBase
	{
		public OnHideLoadingScreenMessage ( object sender ) : base( sender ) {}
	}

	/// <summary>
	/// Published only when OnHide actually deactivates the screen.
	/// </summary>
	public class LoadingScreenHiddenMessage : MessageBase
	{
		public LoadingScreenHiddenMessage ( object sender ) : base( sender ) {}
	}
}
