/*
 * Runs a Unity chat game's single coordinating component: it loads or creates the saved game state
 * at startup, builds one chat controller per contact thread from it, and moves between the app's
 * screens with sliding transitions. Controllers call back into this class through events when
 * messages arrive, choices appear or choices are cancelled, and those handlers keep the
 * conversation list, the contact page list, unread markers and sounds in step. Update updates one
 * chat controller per frame in rotation and the alert controller every 13 frames. The state is
 * written to disk every 30 seconds and when the app is paused, and a save that never finished
 * sign-up is wiped on load so the intro plays again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using System.IO;
using VelveZo.NightScript;

public class FlipperGameManager : MonoBehaviour 
{
	/// <summary>
	/// Static, so every scene object reads one copy; LoadSettings expects SettingsData.Load to have
	/// set it, because the next line reads it.
	/// </summary>
	public static SettingsData settings;
	
	[DllImport("__Internal")]
	private static extern float EnableStatusBar(bool on);
	
	public Canvas mainCanvas;
	/// <summary>
	/// Inspector switches for the IMGUI debug output drawn in OnGUI; they are also exposed through
	/// queueDebug and currentThreads.
	/// </summary>
	public bool showQueueDebug = false;
	public bool showCurrentThreads = false;
	
	public MainMenuManager mainMenuManager;
	public ChatViewManager chatViewManager;
	public ContactsView contactsView;
	public ContactsView contactPageManager;
	public ContactInfoView infoView;
	public AlertListView alertListView;
	public ContextMenu contextMenu;
	public PreviewScreen previewScreen;
	public AlertScreen alertBanner;
	
	public PhotoView attachmentView;
	
	public RectTransform mainMenuScreen;
	public RectTransform messagingScreen;
	public RectTransform contactsScreen;
	public RectTransform contactsScreenTablet;
	public RectTransform contactListingScreen;
	public RectTransform infoScreen;
	public RectTransform alertScreen;
	public RectTransform attachmentScreen;
	public RectTransform loadingScreen;
	
	public RectTransform creditsScreen;
	public RectTransform settingsScreen;
	[SerializeField]
	private RectTransform clearDataScreen;
	
	public SettingManager settingManager;
	
	public TextInputView textInputView;
	
	public RectTransform introStoryboards;
	
	public Script kickOffScript;
	
	public float defaultTypingModifier = 12f;
	
	/// <summary>
	/// Flags stored here for other components to read; ToggleDebugOptions sets skipWaitTimes.
	/// </summary>
	public bool skipWaitTimes = false;
	public bool skipLongWaits = false;
	
	/// <summary>
	/// Set from IsTablet in Start; when true, the contacts view and screen are swapped for the
	/// tablet versions and the messaging screen is treated as a home screen by BackButton.
	/// </summary>
	public bool isUsingTablet;
	
	public FlipperSaveSaver saveSaver;
	
	/// <summary>
	/// Assigned in Awake, so other components can reach this instance through main from their own
	/// Start onward.
	/// </summary>
	private static FlipperGameManager _main = null;
	public static FlipperGameManager main { get { return _main; } }
	
	/// <summary>
	/// Filled by OnLoad and by GetControllerForCharacter; Update steps through it by index, one
	/// controller per frame.
	/// </summary>
	private List<CharacterChatController> _characterControllers = new List<CharacterChatController>();
	private CharacterChatController _currentCharacterController;
	private ContactKnowledgeManager _contactKnowledge;
	private AlertController _alertController;
	
	private Sdkbox.Review _reviewManager;
	
	/// <summary>
	/// Appended directly to Application.persistentDataPath, which is why the name carries its own
	/// leading slash.
	/// </summary>
	private const string SAVE_FILE = "/savedata.mr";
	private FlipperGameState _gameState = null;
	private RectTransform _currentScreen;

	public ContactKnowledgeManager contactKnowledge { get { return _contactKnowledge; } }
	public CharacterChatController currentCharacterController { get { return _currentCharacterController; } }
	public FlipperGameState gameState { get { return _gameState; } }
	
	public RectTransform currentScreen { get { return _currentScreen; } set { _currentScreen = value; } }
	
	/// <summary>
	/// Position of the next controller Update will call; it wraps at the larger of the controller
	/// count and 10.
	/// </summary>
	private int _curUpdateIndex = 0;
	
	public AlertController alerts { get { return _alertController; } }
	
	/// <summary>
	/// Thread name of the contact whose info screen was last opened; the parameterless
	/// TransitionToChatScreen goes back to it.
	/// </summary>
	private string _currentInfoScreen = string.Empty;

	private const string SETTINGS_FILE = "/settings.mr";

	public bool queueDebug { get { return showQueueDebug; } set { showQueueDebug = value; } }
	public bool longWaits { get { return skipLongWaits; } set { skipLongWaits = value; } }
	public bool currentThreads { get { return showCurrentThreads; } set { showCurrentThreads = value; } }

	void Awake()
	{
		_main = this;
		// Input.multiTouchEnabled is turned off a few lines down so that only one touch drives the
		// UI at a time.
		Screen.fullScreen = false;
		_reviewManager = GameObject.FindObjectOfType<Sdkbox.Review>();
		// Choices picked in the text input view come back through OnChoiceMade.
		textInputView.onChoiceMade += OnChoiceMade;
		
		Input.multiTouchEnabled = false;
	}

	void Start()
	{
		// The tablet test and the screen swap must happen before LoadGame, because loading adds
		// buttons to contactsView and later code reads contactsScreen.
		isUsingTablet = IsTablet();
		
		SmallScreenCheck();
		
		//Use separate contacts screen
		if(isUsingTablet)
		{
			contactsScreenTablet.gameObject.SetActive(true);
			// Replacing the fields means every later transition and contact lookup uses the tablet
			// screen without further checks.
			contactsScreen = contactsScreenTablet;
			contactsView = contactsScreenTablet.GetComponentInChildren<ContactsView>();
			chatViewManager.SetToTablet();
		}

		// The input module is turned on one second later; transitionTimer also starts at 1, so
		// taps and transitions are both held back for roughly the first second.
		StartCoroutine(EnableInput());
		
		// Settings load first so the frame rate and setting toggles are in place before the game
		// state loads.
		LoadSettings();
		
		LoadGame();
		// Started only after LoadGame so _gameState exists for every periodic save; the first save
		// comes 30 seconds in, then one every 30 seconds.
		InvokeRepeating("SaveGame",30,30);
		mainMenuManager.OnEnter();		
	}
	
	IEnumerator EnableInput()
	{
		Input.ResetInputAxes();
		yield return new WaitForSeconds(1f);
		UnityEngine.EventSystems.StandaloneInputModule inputModule = GameObject.FindObjectOfType<UnityEngine.EventSystems.StandaloneInputModule>();
		inputModule.enabled = true;
		inputModule.forceModuleActive = true;
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// On Android, Unity reports the system back button as KeyCode.Escape, so this covers
			// both the hardware key and a keyboard.
			BackButton();
		}
		if (_characterControllers.Count > 0)
		{
			if (_curUpdateIndex < _characterControllers.Count)
				_characterControllers[_curUpdateIndex].Update();
			// The modulus is never below 10, so with few threads some frames update nobody.
			// Example: 3 controllers give indices 0,1,2 updated and 3 to 9 skipped, so each
			// controller updates once every 10 frames; with 15 controllers each updates once every
			// 15 frames.
			_curUpdateIndex = (_curUpdateIndex + 1) % (Mathf.Max(_characterControllers.Count,10));
		}
		if (Time.frameCount % 13 == 0) //every 13 frames
		{
			alerts.Update();
		}
		// Counts down toward and below zero; TransitionScreens refuses to start a new slide while
		// this is still positive.
		transitionTimer -= Time.deltaTime;
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			// Leaving the app hands pending messages to notifications and writes the save; coming
			// back clears those notifications.
			_gameState.SetNotifications();
			SaveGame();
		}
		else
		{
			if (_gameState != null)
			{
				_gameState.ClearNotifications();
			}
			// The refresh waits one frame so the UI has resumed before the chat and contact list
			// are rebuilt.
			StartCoroutine(WaitFrameAndRefreshChat());
		}
	}
	
	IEnumerator WaitFrameAndRefreshChat()
	{
		yield return null;
		if (_currentCharacterController != null)
		{
			PrepChatScreen(_currentCharacterController.threadName);
		}
		PrepContactsPageList();
	}

	void OnGUI()
	{
		if (showQueueDebug && _currentCharacterController != null)
		{
			_currentCharacterController.DrawDebugGUI();
		}
		
		// Lists every saved script thread with its node; when the pending node is a command, its
		// command name is appended to the label.
		if (showCurrentThreads)
			{
				GUILayout.Label("CURRENT SCRIPT THREADS IN GAME STATE");
				foreach (ScriptState state in _gameState.scriptStates)
				{
					string label = state.scriptName + " (" + state.scriptID + ")" + " - nodeID: " + state.nodeID;
				
					Script script = Script.GetScript(state.scriptID);
					if (script != null)
					{
						GraphNode node = script.graph.GetNode(state.nodeID);
						if (node.content.GetType() == typeof(ScriptCommandNodeContent))
						{
							ScriptCommandNodeContent pendingContent = (ScriptCommandNodeContent)node.content;
							label += " " + pendingContent.commandName;
						}
					}
					GUILayout.Label(label);
				}
			}
	}

	/// <summary>
	/// Finds a controller by linear search on threadName; on a miss it creates one from the state's
	/// saved log and queue for that name, wires the same four event handlers OnLoad uses, and keeps
	/// it for later calls.
	/// </summary>
	public CharacterChatController GetControllerForCharacter(string character)
	{
		foreach (CharacterChatController controller in _characterControllers)
		{
			if (controller.threadName == character)
			{
				return controller;
			}
		}
		ContactInfo info = ContactDatabase.main.GetEntryByName(character);
		CharacterChatController chat = new CharacterChatController(character, _gameState.GetOrCreateChatLog(character), _gameState.GetOrCreateChatQueue(character), info.excludeFromContacts);
		chat.onMessageAdded += OnMessageAdded;
		chat.onChoiceTriggered += OnChoiceTriggered;
        chat.onAttachmentRequestTriggered += OnAttachmentRequestTriggered;
        chat.onChoiceCancelled += OnChoiceCancelled;
		_characterControllers.Add(chat);
		return chat;
	}

	float transitionTimer = 1f;
	/// <summary>
	/// Slides the current screen out and the new one in over duration seconds. With left true and a
	/// canvas 1080 wide, the new screen starts at x=1080 and moves to the old screen's position
	/// while the old one moves to x=-1080; left false mirrors this. Calls made while a slide is
	/// running, or to the screen already shown, do nothing.
	/// </summary>
	public void TransitionScreens(RectTransform newScreen, bool left, float duration = 0.2f)
	{
		//we are already at the destination
		if (_currentScreen == newScreen || transitionTimer > 0f)
		{
			return;
		}

		
        Vector3 oldPosition = _currentScreen.transform.localPosition;
        float xSize = mainCanvas.GetComponent<RectTransform>().sizeDelta.x;

        newScreen.transform.localPosition = new Vector3(left ? xSize : -xSize, 0, 0);
		
		iTween.MoveTo(_currentScreen.gameObject, iTween.Hash(
			"position", new Vector3(left ? -xSize : xSize, 0, 0), 
			"isLocal", true,
			"easeType", iTween.EaseType.easeInOutSine,
			"time", duration)); 
		iTween.MoveTo(newScreen.gameObject, iTween.Hash(
			"position", oldPosition, 
			"isLocal", true,
			"easeType", iTween.EaseType.easeInOutSine,
			"time", duration)); 
		// The outgoing screen is deactivated only once its slide has finished, so it stays visible
		// while moving off.
		StartCoroutine(DisableScreenInSeconds(_currentScreen, duration));
		_currentScreen = newScreen;
		// Blocks any other transition until Update has counted this duration down.
		transitionTimer = duration;
		newScreen.gameObject.SetActive(true);
	}
	
	IEnumerator DisableScreenInSeconds(RectTransform screen, float time)
	{
		yield return new WaitForSeconds(time);
		screen.gameObject.SetActive(false);
	}
	
	public void TransitionScreensLeft(RectTransform screen)
	{
		TransitionScreens(screen, false);
	}
	
	
	public void TransitionScreensRight(RectTransform screen)
	{
		TransitionScreens(screen, true);
	}
	
	/// <summary>
	/// Rebuilds the chat view for a thread, then shows the pending choice only if its trigger time
	/// has passed; a choice still waiting on its time leaves the input cleared.
	/// </summary>
	public void PrepChatScreen(string character)
	{
		chatViewManager.OnEnterScreen(character);
		chatViewManager.RefreshContent();
		
		ChatChoice choice = GetControllerForCharacter(character).currentChoice;
		if (choice != null && System.DateTime.Now >= choice.triggerTime)
		{
			textInputView.SetOptions(character, choice.choice1, choice.choice2, choice.choice3);
			textInputView.textEnabled = true;
		}
		else
		{
			textInputView.ClearOptions();
		}
		textInputView.UnstageOption();
		chatViewManager.UpdateMessagesButtonText();
		chatViewManager.SnapToBottom();	
	}
	
	public void PrepInfoScreen(string character, bool isMessaging)
	{
		contactKnowledge.UpdateContactInfo(character);
		chatViewManager.UpdateHeader();
		infoView.HeaderPrep(isMessaging);
	}
	
	/// <summary>
	/// Copies the conversation list's buttons, lets the contact page order the copy, and adds each
	/// contact to the contact page with its known name and image; AddContact may return null, and
	/// that contact is then skipped.
	/// </summary>
	public void PrepContactsPageList()
	{
		List<ContactObject> contacts = new List<ContactObject>(contactsView.contactButtons);

		contactPageManager.AlphabetizeCheck(contacts);
		
		foreach(ContactObject contact in contacts)
		{
			if (!contactsView.doNotShowExcludedContacts)
			{
				ContactObject addedContact = contactPageManager.AddContact(contact.characterName);
			
				if (addedContact == null) continue;

                addedContact.SetDisplayName(_contactKnowledge.CheckForName(contact.characterName));
	            addedContact.UpdatePreviewImage(_contactKnowledge.CheckForImage(contact.characterName));
			}
		}
		
		contactPageManager.SortPhysicalObjects();
	}
	
	/// <summary>
	/// Clears the view and rebuilds it from the unlocked photo, audio and video ID lists, in that
	/// order.
	/// </summary>
	public void PrepPhotos(PhotoView photoView)
	{
		photoView.ClearView();
		foreach (string pictureID in gameState.photoKnowledgeID)
		{
			photoView.AddToView(pictureID);
		}
		foreach (string audioID in gameState.audioKnowledgeID)
		{
			photoView.AddAudioToView(audioID);
		}
		foreach (string videoID in gameState.videoKnowledgeID)
		{
			photoView.AddVideoToView(videoID);
		}
	}
	
	/// <summary>
	/// Opens a thread from a conversation button. The controller and screens are prepared even when
	/// TransitionScreens declines to move because a slide is running.
	/// </summary>
	public void TransitionToChatScreen(ContactObject obj)
	{
		TransitionScreens(messagingScreen, true);
	    _currentCharacterController = GetControllerForCharacter(obj.characterName);
	    PrepChatScreen(obj.characterName);
		PrepInfoScreen(obj.characterName, true);
	}

	/// <summary>
	/// Uses the thread recorded by TransitionToInfoScreen; it slides to the left because it returns
	/// from the info screen, and it does not change _currentCharacterController.
	/// </summary>
	public void TransitionToChatScreen()
	{
		//this function should really only be called from certain places (i.e. Info Screen) so we want to handle/double check the input a bit
		if (!string.IsNullOrEmpty(_currentInfoScreen))
		{
			TransitionScreens(messagingScreen, false);
			PrepChatScreen(_currentInfoScreen);
		}
		else
		{
			Debug.LogError("Not sure which chat screen to go to! _currentInfoScreen is " + _currentInfoScreen);
		}
	}
	
	//same thing as calling TransitionScreens with mainMenuScreen but we're adding this to clean up some bad code
	public void TransitionToMainMenuScreen()
	{
		SetStatusBarEnabled(true);
		TransitionScreens(mainMenuScreen, false);
		mainMenuManager.OnEnter();
	}
	
	/// <summary>
	/// On a tablet the messaging screen sits beside the contact list, so this opens the top
	/// conversation instead of sliding. On a phone the current controller is cleared, which makes
	/// OnMessageAdded treat every thread as not being viewed.
	/// </summary>
	public void TransitionToContactsScreen(bool left)
	{		
		//we are using the larger screen, and we can go straight into the currentChatScreen
		if (isUsingTablet)
		{
			PrepContactsPageList();
			if (contactsView.topContact != null)
			{
				TransitionToChatScreen(contactsView.topContact);
			}
			else
			{
				Debug.LogError("No top contact!");
			}
		}
		else
		{
			TransitionScreens(contactsScreen, left);
			_currentCharacterController = null;
			chatViewManager.OnExitScreen();
		}
	}
	
	public void TransitionToContactListScreen(bool left)
	{
		TransitionScreens(contactListingScreen, left);
	}
	
	public void TransitionToInfoScreen()
	{
		// Contacts excluded from the contact list have no info screen, so the call does nothing
		// for them; this overload needs _currentCharacterController to be set.
		if (ContactDatabase.main.GetEntryByName(_currentCharacterController.threadName).excludeFromContacts) return;
		TransitionScreens(infoScreen, true);
		_currentInfoScreen = _currentCharacterController.threadName;
		Debug.Log("Transitioningto info: " + _currentInfoScreen);
		PrepInfoScreen(_currentCharacterController.threadName, true);
	}
	
	public void TransitionToInfoScreen(ContactObject obj)
	{
		if (ContactDatabase.main.GetEntryByName(obj.characterName).excludeFromContacts) return;
		TransitionScreens(infoScreen, true);
		_currentCharacterController = GetControllerForCharacter(obj.characterName);
		_currentInfoScreen = _currentCharacterController.threadName;
		PrepInfoScreen(obj.characterName, true);
	}
	
	public void TransitionToAlertScreen()
	{
		_alertController.OnEnter();
		TransitionScreensRight(alertScreen);
	}

	public void TransitionToPhotoScreen()
	{
		TransitionScreensRight(attachmentScreen);
		PrepPhotos(attachmentView);
		attachmentView.MarkAsUnread(false);
	}
	
	public void TransitionToLoadingScreen()
	{
        AudioManager.main.PlayEcorpSFX();
		TransitionScreensRight(loadingScreen);
	}
	
	public void RunCreditsFromMenu()
	{
		StartCoroutine(TransitionToCreditsScreenAndWait(true));
	}
	
	/// <summary>
	/// Runs credits as a coroutine: slide to the credits screen, wait 0.25 s, fade, wait for the
	/// credits to finish, show the review prompt, wait 1 s, and return to the main menu only when
	/// started from the menu.
	/// </summary>
	public IEnumerator TransitionToCreditsScreenAndWait(bool fromMenu = false)
	{
		creditsScreen.GetComponent<ScrollingCredits>().SetSkippable(fromMenu);
		TransitionScreensRight(creditsScreen);
		yield return new WaitForSeconds(0.25f);

		ColorCard.FadeToPicture(1f);
		yield return StartCoroutine(creditsScreen.GetComponent<ScrollingCredits>().BeginAndWait());
		_reviewManager.Show(false);

		yield return new WaitForSeconds(1f);

		if (fromMenu)
		{
			TransitionToMainMenuScreen();
		}
	}
	
	public static void SetStatusBarEnabled(bool on)
	{		
	}
	
	private void TransitionToIntroScreen()
	{
		SetStatusBarEnabled(false);
		introStoryboards.gameObject.SetActive(true);
		// The intro is not reached through TransitionScreens, so the first storyboard becomes the
		// current screen directly; the next transition then slides it out.
		_currentScreen = introStoryboards.GetComponent<StoryBoardManager>().boards[0].GetComponent<RectTransform>();
	}

	/// <summary>
	/// Checks run in order and each earlier match ends the call: an open alert banner blocks back
	/// entirely, then the preview and the clear-data panel close, and only then is the current
	/// screen considered.
	/// </summary>
	private void BackButton()
	{
		if (alertBanner.isOpen) return;
		if (previewScreen.isShowing)
		{
			previewScreen.Hide();
			return;
		}

		if(clearDataScreen.gameObject.activeInHierarchy) 
		{ 
			clearDataScreen.gameObject.SetActive(false); 
			return; 
		}

		// Captured once so the checks below all test the screen that was current before any
		// transition started here.
		RectTransform currScreen = currentScreen;
		if(currScreen == contactsScreen || (currScreen == messagingScreen && isUsingTablet) || currScreen == alertScreen || currScreen == attachmentScreen || currScreen == contactListingScreen || currScreen == settingsScreen) 
		{ 
			TransitionScreens(mainMenuScreen, false);
			mainMenuManager.OnEnter();
			return; 
		}
		// Only reached on a phone, since the tablet messaging screen is handled above.
		if (currScreen == messagingScreen)
		{
			TransitionToContactsScreen(false);
		}
		if (currScreen == creditsScreen)
		{
			ScrollingCredits credits = FindObjectOfType<ScrollingCredits>();
			credits.Skip();
			return;
		}
		if (currScreen == infoScreen)
		{
			if (infoView.HeaderAlt.activeInHierarchy)
			{
				TransitionScreensLeft(contactListingScreen);
			}
			else
			{
				TransitionToChatScreen();
			}
			return;
		}
		// Back from the main menu quits the application.
		if (currScreen == mainMenuScreen)
		{
			//exit game
			Application.Quit();
		}
	}

	/// <summary>
	/// Queue overloads take a thread and a sender separately; the Push overloads below use the
	/// character name as the thread too.
	/// </summary>
	public void QueueMessage(string thread, string character, string message, float delay, float typingDuration)
	{
		CharacterChatController chat = GetControllerForCharacter(thread);
		chat.QueueMessage(character, message, delay, typingDuration);
	}
	
	public void QueueMessage(string thread, string character, string message, System.DateTime time, float typingDuration)
	{
		CharacterChatController chat = GetControllerForCharacter(thread);
		chat.QueueMessage(character, message, time, typingDuration);
	}
	
	public void PushMessage(string character, string message, float delay)
	{
		CharacterChatController chat = GetControllerForCharacter(character);
		chat.PushMessage(character, message, delay);
	}
	
	public void PushMessage(string character, string message, System.DateTime time)
	{
		CharacterChatController chat = GetControllerForCharacter(character);
		chat.PushMessage(character, message, time);
	}

	public void ClearQueue(string character)
	{
		CharacterChatController chat = GetControllerForCharacter(character);
		chat.ClearQueue();
	}

	public void SetScriptState(Object script, int id)
	{
		if (_gameState != null)
		{
			_gameState.SetScriptState(script, id);
		}
	}
	
	public void RemoveScriptState(Object script, int id)
	{
		if (_gameState != null)
		{
			_gameState.RemoveScriptState(script, id);
		}
	}

	/// <summary>
	/// Handles each message a controller adds. The thread's conversation button is created or
	/// reused, refreshed and moved to the top; a sender not excluded from contacts is added to the
	/// contact page, marked as a new contact the first time, and recorded in additionalContacts so
	/// OnLoad can rebuild it.
	/// </summary>
	public void OnMessageAdded(string thread, string message, string character)
	{
		PrepContactsPageList();
		ContactObject contact = contactsView.AddContact(thread);

	    contact.SetDisplayName(_contactKnowledge.CheckForName(thread));
	    contact.UpdatePreviewImage(_contactKnowledge.CheckForImage(thread));
		contact.UpdatePreviewText(message);
		contact.transform.SetSiblingIndex(0);
		
		if (ContactDatabase.main.GetEntryByName(character).excludeFromContacts == false)
		{
			bool needNotif = false;
			if (contactPageManager.GetContactButton(character) == null)
			{
				_gameState.unreadContactNames.Add(character);
				mainMenuManager.CheckForUnreadContacts();
				needNotif = true;
			}
		
			ContactObject threadContact = contactPageManager.AddContact(character);
			threadContact.SetDisplayName(_contactKnowledge.CheckForName(character));
			threadContact.UpdatePreviewImage(_contactKnowledge.CheckForImage(character));
		
			if (needNotif)
			{
				threadContact.MarkAsUnread();
			}
			
			// Kept free of duplicates because OnLoad adds one contact button per entry.
			if (!_gameState.additionalContacts.Contains(character)) _gameState.additionalContacts.Add(character);
		}
		
		// A notification is raised unless the player is on the messaging screen looking at this
		// very thread; it fires only while the thread is not yet in unreadMessageNames, so a run
		// of messages sounds once.
		if (_currentCharacterController == null || thread != _currentCharacterController.threadName || _currentScreen != messagingScreen)
		{
			//add a notification
			if (!gameState.unreadMessageNames.Contains(thread))
			{
				contact.MarkAsUnread();
				chatViewManager.MarkThreadAsUnread(thread);
				AudioManager.main.PlayNotifSFX();
				chatViewManager.UpdateMessagesButtonText();
				mainMenuManager.CheckForUnreadMessages();
			}
		}
		else
		{
			//The player is on this thread so go ahead and play the receive SFX
			AudioManager.main.PlayReceiveSFX();
		}
		
		contactsView.SortPhysicalObjectsByDate();
	}

	/// <summary>
	/// Hooked up in Awake. The choice goes to the thread's controller first, then the options are
	/// cleared and the conversation button is marked read.
	/// </summary>
	public void OnChoiceMade(string character, int index)
	{
		GetControllerForCharacter(character).EnterChoice(index);
		textInputView.ClearOptions();
		//Mark contact preview as read
		ContactObject button = contactsView.GetContactButton(character);
		if (button != null)
		{
			button.MarkMessageAsRead();
		}
		chatViewManager.UpdateMessagesButtonText();
	}
	
	/// <summary>
	/// Builds a conversation button from saved data during load. The unread marker is hidden first
	/// and then restored only when the thread is listed in unreadMessageNames, so a reused button
	/// shows the saved state.
	/// </summary>
	public void SetUpContact(string character)
	{
		ContactObject contact = contactsView.AddContact(character);
		contact.SetDisplayName(_contactKnowledge.CheckForName(character));
		contact.UpdatePreviewImage(_contactKnowledge.CheckForImage(character));
		
		contact.unreadImage.gameObject.SetActive(false);
		
		if (_gameState.unreadMessageNames.Contains(character))
		{
			contact.MarkAsUnread();
		}
		
		CharacterChatController controller = GetControllerForCharacter(character);
		if (controller != null && controller.log.mostRecent != null)
		{
			contact.UpdatePreviewText(controller.log.mostRecent.message);
		}
		
		contactsView.SortPhysicalObjectsByDate();
	}

	public void SendAttachment(string character, AttachmentButton button)
	{
		GetControllerForCharacter(character).EnterAttachment(button.attachmentType, button.id);
		textInputView.HidePhotoOptions();
	}

	/// <summary>
	/// A conversation button is marked unread only if the thread already has one. Options appear at
	/// once when the player is viewing that thread, turning on text input unless text or photo
	/// input is already on.
	/// </summary>
	public void OnChoiceTriggered(ChatChoice choice)
	{
		ContactObject button = contactsView.GetContactButton(choice.character);
		if (button != null)
		{
			chatViewManager.MarkThreadAsUnread(choice.character);
			button.MarkAsUnread();
		}
		if (_currentCharacterController != null)
		{
			if (_currentCharacterController.threadName == choice.character)
			{
				if (!textInputView.textOrPhotosEnabled)
				{
					textInputView.textEnabled = true;
				}
				textInputView.SetOptions(choice.character, choice.choice1, choice.choice2, choice.choice3);
			}
		}
		//Triggered a choice but we didn't have a contact for this character so create one!
		if (contactsView.GetContactButton(choice.character) == null && !ContactDatabase.main.GetEntryByName(choice.character).excludeFromContacts)
		{
			bool needNotif = false;
			if (contactPageManager.GetContactButton(choice.character) == null)
			{
				_gameState.unreadContactNames.Add(choice.character);
				mainMenuManager.CheckForUnreadContacts();
				needNotif = true;
			}

			ContactObject contact = contactPageManager.AddContact(choice.character);
			contact.SetDisplayName(_contactKnowledge.CheckForName(choice.character));
			contact.UpdatePreviewImage(_contactKnowledge.CheckForImage(choice.character));
		
			if (needNotif)
			{
				contact.MarkAsUnread();
			}
		
			contactPageManager.AlphabetizeCheck();
		}
	}

	public void OnAttachmentRequestTriggered(AttachmentRequest request, string threadName)
	{
		ContactObject button = contactsView.GetContactButton(threadName);
		if (button != null)
		{
			chatViewManager.MarkThreadAsUnread(threadName);
			button.MarkAsUnread();
		}
	}
	
	public void OnChoiceCancelled(string character)
	{
		if (_currentCharacterController != null && _currentCharacterController.threadName == character)
		{
			textInputView.UnstageOption();
		}
	}
	
	public void OnAttachmentPressed(AttachmentButton button)
	{
		previewScreen.button = button;
		previewScreen.Show(button.attachmentType, button.id);
	}
	
	/// <summary>
	/// The three unlock methods add an ID only once, so PrepPhotos lists each item a single time.
	/// </summary>
	public void UnlockPhotoID(string id)
	{
		if (!gameState.photoKnowledgeID.Contains(id))
		{
			gameState.photoKnowledgeID.Add(id);
		}
	}
	
	public void UnlockVideoID(string id)
	{
		if (!gameState.videoKnowledgeID.Contains(id))
		{
			gameState.videoKnowledgeID.Add(id);
		}
	}
	
	public void UnlockAudioID(string id)
	{
		if (!gameState.audioKnowledgeID.Contains(id))
		{
			gameState.audioKnowledgeID.Add(id);
		}
	}
	
	public void LoadGame()
	{
		LoadFromFile(Application.persistentDataPath + SAVE_FILE, OnLoad);
	}
	
	public void SaveGame()
	{
		SaveToFile(Application.persistentDataPath + SAVE_FILE, OnSave);
	}

	/// <summary>
	/// Stops every Script in the scene, clears saved threads and every controller's queue and
	/// choice while they still belong to the current state, then swaps in an empty state, deletes
	/// the save file, resets global variables and reloads the first scene.
	/// </summary>
	public void ClearGame()
	{
	
		Script[] pool = FindObjectsOfType<Script>();
		foreach (Script script in pool)
		{
			script.Stop(false);
		}
		main.gameState.scriptStates.Clear();
		main.ResetAllCharacterQueues();
		_gameState = FlipperGameState.Empty();
		File.Delete(Application.persistentDataPath + SAVE_FILE);
		GlobalVariableManager.main.LoadDefaults();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}
	
	public void ClearGameAndReset()
	{
		ClearGame();
	}

	/// <summary>
	/// This runs synchronously. The state is written to a temporary file that
	/// replaces the save only once it is complete, so an exception from Serialize leaves the last
	/// save whole.
	/// </summary>
	void SaveToFile(string path, System.Action<bool> callback)
	{
		// Typing indicators are hidden before the state is written.
		foreach(CharacterChatController chatcontrol in _characterControllers)
		{
			chatcontrol.HideTypingIndicator();
		}

	        BinaryFormatter bf = new BinaryFormatter();
	        FileStream file = File.Open(path + ".tmp", FileMode.Create);
	        try
	        {
	            // Global variables are stored as JSON inside the state so one file holds
	            // everything; LoadFromFile restores them only when a state loads.
	            _gameState.globalVariables = GlobalVariableManager.main.SaveStateToJSON();
	            bf.Serialize(file, _gameState);
	        }
	        finally
	        {
	            file.Close();
	        }
	        File.Move(path + ".tmp", path, true);
	        
	        callback.Invoke(true);
	}

	/// <summary>
	/// This also runs synchronously. A missing, zero-length, corrupt or incompatible file yields an
	/// empty state and reports failure, which OnLoad handles by starting the intro.
	/// </summary>
	void LoadFromFile(string path, System.Action<bool> callback)
	{
	        //Check File System
	        if (File.Exists(path))
	        {
	            BinaryFormatter bf = new BinaryFormatter();
	            FileStream aFile = File.Open(path, FileMode.Open);
				FlipperGameState loaded = null;
				try
				{
					if (aFile.Length > 0)
					{
						// A zero-length file skips deserializing and leaves loaded null, which
						// follows the same empty-state path as a corrupt file.
						loaded = (FlipperGameState)bf.Deserialize(aFile);
					}
				}
				catch (System.Runtime.Serialization.SerializationException)
				{
					loaded = null;
				}
				finally
				{
					aFile.Close();
				}
				if (loaded != null)
				{
		            _gameState = loaded;
					
					GlobalVariableManager.main.LoadStateFromJSON(_gameState.globalVariables);
					
		            callback.Invoke(true);
				}
				else
				{
					_gameState = FlipperGameState.Empty();
		            callback.Invoke(false);
				}
	        }
	        else
	        {
	            _gameState = FlipperGameState.Empty();
	            callback.Invoke(false);
	        }
	}
	
	/// <summary>
	/// Builds contact knowledge and the alert controller in both branches, since Update calls
	/// alerts.Update every 13 frames whether or not a save loaded.
	/// </summary>
	void OnLoad(bool success)
	{
	    _contactKnowledge = new ContactKnowledgeManager(infoView, ContactDatabase.main, _gameState);
	    _alertController = new AlertController(_gameState.alertLog, _gameState.alertQueue, alertListView);

	    if (success)
	    {

			// A save written before sign-up finished is wiped, and the intro is shown again.
			if (!gameState.finishedSignUp)
			{
				Debug.LogWarning("Loaded, but starting with a fresh save.");
				ClearGame();
				TransitionToIntroScreen();
				return;
			}
	
			AudioManager.main.PlayMusic();

	        Debug.Log("Loaded game");

			_currentScreen = mainMenuScreen;
	        introStoryboards.gameObject.SetActive(false);

	        // One controller is made for each database entry, and a conversation button is made
	        // only for threads that already have a message.
	        foreach (string character in ContactDatabase.main.GetEntryNames())
	        {
				ContactInfo info = ContactDatabase.main.GetEntryByName(character);
	            CharacterChatController chat = new CharacterChatController(character, _gameState.GetOrCreateChatLog(character), _gameState.GetOrCreateChatQueue(character), info.excludeFromContacts);
	            chat.onMessageAdded += OnMessageAdded;
	            chat.onChoiceTriggered += OnChoiceTriggered;
                chat.onAttachmentRequestTriggered += OnAttachmentRequestTriggered;
                chat.onChoiceCancelled += OnChoiceCancelled;
	            _characterControllers.Add(chat);
	            
	            if (chat.log.mostRecent != null)
	            { 
	              SetUpContact(character);
	            }
	        }
	        
	        //create contacts for additonal contacts
	        foreach (string extraContact in _gameState.additionalContacts)
	        {
	            ContactObject obj = contactPageManager.AddContact(extraContact);
				obj.SetDisplayName(_contactKnowledge.CheckForName(extraContact));
                obj.UpdatePreviewImage(_contactKnowledge.CheckForImage(extraContact));
                if (_gameState.unreadContactNames.Contains(extraContact))
	            {
	                obj.MarkAsUnread();
	            }
	        }
	        
	        PrepContactsPageList();
	        // Saved script threads resume after a 0.05 s delay, so this method finishes and the
	        // contact lists are built before any script runs.
	        Invoke("StartLoadedScripts", 0.05f);
			_gameState.ClearNotifications();
			
			if(saveSaver != null)
			{
				saveSaver.SaveSave();
			}
			
	    }
	    else
	    {
	        Debug.Log("Did not load game");
	        TransitionToIntroScreen();
	    }
	}

	void StartLoadedScripts()
	{
	    _gameState.StartupSavedScriptState();
	}

	void OnSave(bool success)
	{
	    
	}

	private void LoadSettings()
	{
		SettingsData.Load(Application.persistentDataPath + SETTINGS_FILE, OnLoadSettings);

		// Low power mode caps the frame rate at 30, otherwise 60.
		Application.targetFrameRate = settings.lowPowerMode ? 30 : 60;

		settingManager.UpdateAllSettings();
	}

	public void SaveSettings()
	{
		if (settings != null)
		{
			settings.Save(Application.persistentDataPath + SETTINGS_FILE, OnSaveSettings);
		}
		else
		{
			Debug.LogError("Cannot save game settings, as an instance of SettingsData does not exist!");
		}
	}

	private void OnSaveSettings(bool success)
	{
		
	}

	private void OnLoadSettings(bool success)
	{
		
	}

	public void ToggleDebugOptions(bool status)
	{
		skipWaitTimes = status;
	}
	
	/// <summary>
	/// Fits the messaging and info screens beside the contact list. Example: a canvas 2048 wide
	/// with contacts 768 wide puts the messaging screen at x=384 and makes both screens 1280 wide.
	/// </summary>
	public void AdjustScreenSizes()
	{
		messagingScreen.transform.localPosition = new Vector3(contactsScreen.sizeDelta.x/2, 0, 0);
		float messagingScreenWidth = mainCanvas.GetComponent<RectTransform>().sizeDelta.x - contactsScreen.sizeDelta.x;
		messagingScreen.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, messagingScreenWidth);
		infoScreen.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, messagingScreenWidth);
		chatViewManager.contactsText.transform.parent.gameObject.SetActive(false);
	}
	
	public string ReplaceUsername(string message)
	{
		// Replaces every [USERNAME] token with the saved player name.
		return message.Replace("[USERNAME]", gameState.userName);
	}

	public void MailTo()
	{
		Application.OpenURL("https://support.example/hc/en-us");
	}
	
	/// <summary>
	/// Reports a tablet when the diagonal is at least 6 inches, and false when the DPI is unknown
	/// (0). Example: 1080x1920 at 400 dpi gives 2.7 by 4.8 inches, about 5.5 diagonal, so false;
	/// 1536x2048 at 264 dpi gives about 9.7, so true.
	/// </summary>
	public static bool IsTablet()
	{
		if (Screen.dpi == 0)
		{
			return false;
		}
		
		float inchesX = Screen.width / Screen.dpi;
		float inchesY = Screen.height / Screen.dpi;
		
		float screenInch = Mathf.Sqrt(Mathf.Pow(inchesX, 2) + Mathf.Pow(inchesY, 2));
		
		return (screenInch >= 6);
	}
	
	private void SmallScreenCheck()
	{
		// On screens 640 pixels wide or less, the chat header's horizontal layout group is turned
		// on.
		if (Screen.width <= 640)
		{
			chatViewManager.header.GetComponent<HorizontalLayoutGroup> ().enabled = true;
		}
		else
		{
			
		}
	}

	/// <summary>
	/// Clears every controller's queued messages and cancels its pending choice; ClearGame calls
	/// this before replacing the state.
	/// </summary>
	public void ResetAllCharacterQueues()
	{
		foreach (CharacterChatController chatcontrol in _characterControllers)
		{
			chatcontrol.ClearQueue();
			chatcontrol.CancelChoice();
		}
	}
}
