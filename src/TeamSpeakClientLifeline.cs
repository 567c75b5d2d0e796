/*
 * Wraps a native voice-chat client library for a Unity Android app behind one lazily created
 * object. Calls must run in order: GetInstance, then InitClient (fills the callback table and
 * loads the library through a Java wrapper class), then CreateNewConnection (spawns a server
 * connection handler, registers and opens a custom "Android" audio device, and loads or creates an
 * identity kept in PlayerPrefs), then Connect. The static flags cbsInitialized and started gate
 * these stages, and most other methods do nothing and return 0, null or an empty list until
 * started is true. Native failures go to LogError, which records them in a static list only when
 * logErrors is set. Strings the library hands back are copied into managed strings and then
 * released with ts3client_freeMemory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static TeamSpeakClient;
using UnityEngine;

public class TeamSpeakClientLifeline
{
	/// <summary>
	/// While false, LogError neither prints nor records anything, so NoErrors stays true and
	/// GetLastError returns null even after native calls fail.
	/// </summary>
	public static bool logErrors;

	/// <summary>
	/// Set by InitClient once the callbacks are filled and the library is loaded, and cleared by
	/// StopClient. CreateNewConnection does nothing without it.
	/// </summary>
	private static bool cbsInitialized = false;

	/// <summary>
	/// True from a successful CreateNewConnection until StopClient. Almost every wrapper method
	/// checks it before touching scHandlerID.
	/// </summary>
	private static bool started = false;

	/// <summary>
	/// The single shared object, created on first use by GetInstance and never replaced.
	/// </summary>
	private static TeamSpeakClientLifeline instance = null;

	/// <summary>
	/// Static and shared by all callers. It grows with each recorded failure until ResetErrors
	/// clears it.
	/// </summary>
	private static List<TeamSpeakError> errorMessages = new List<TeamSpeakError>();

	/// <summary>
	/// Callback table filled by TeamSpeakCallbacks.Init. It is static, so it outlives any single
	/// use of the instance.
	/// </summary>
	private static ClientUIFunctions cbs;
	private static ClientUIFunctionsRare cbs_rare;

	/// <summary>
	/// Identity string passed to every startConnection call. It mirrors the PlayerPrefs key
	/// "ts3_identity", and an empty value makes CreateNewConnection create a new one.
	/// </summary>
	private static String identity;

	/// <summary>
	/// Handle returned by ts3client_spawnNewServerConnectionHandler, passed to nearly every native
	/// call. It is reset to 0 when the handler is destroyed.
	/// </summary>
	private ulong scHandlerID;
	/// <summary>
	/// Set to true only after startConnection returns OK. Disconnect leaves it to the SDK's
	/// disconnected status event to clear it; StopClient clears it with the handler.
	/// </summary>
	public bool IsConnected { get; set; }

	/// <summary>
	/// Proxy for the Java wrapper class, created in InitClient and used by StartAudio and
	/// StopAudio. StopClient builds its own proxy instead of using this field.
	/// </summary>
	private AndroidJavaClass teamSpeakWrapper;

	/// <summary>
	/// Private, so GetInstance is the only way to get an object. A new object starts disconnected.
	/// </summary>
	private TeamSpeakClientLifeline ()
	{
		IsConnected = false;
	}

	/// <summary>
	/// Creates the object only when none exists and clears started at that moment. Later calls
	/// return the same object whatever state it is in.
	/// </summary>
	public static TeamSpeakClientLifeline GetInstance ()
	{
		if (instance == null) 
		{
			started = false;
			instance = new TeamSpeakClientLifeline ();
		}
		return instance;
	}

	/*
	 * Returns true if there have been no errors recorded
	 */
	public bool NoErrors()
	{
		// Counts only errors that LogError recorded, which happens only while logErrors is true
		// and the message lookup succeeds.
		return errorMessages.Count == 0;
	}

	/*
	 * Clears out the stored error messages
	 */
	public static void ResetErrors ()
	{
		// Clears the shared list, so NoErrors becomes true and GetLastError and GetErrors return
		// null until the next recorded failure.
		errorMessages.Clear ();
	}

	/*
	 * Returns the last recorded error message
	 */
	public static TeamSpeakError GetLastError ()
	{
		// The most recent failure is the last one appended by LogError. An empty list gives null
		// rather than a placeholder.
		if (errorMessages.Count > 0)
			return errorMessages [errorMessages.Count - 1];
		return null;
	}

	/*
	 * Returns the list of stored error messages
	 */
	public static List<TeamSpeakError> GetErrors ()
	{
		// Returns the live static list, not a copy, so changes the caller makes alter the stored
		// errors. An empty list comes back as null.
		if (errorMessages.Count > 0)
			return errorMessages;
		return null;
	}

	/*
	 * Clears the TeamSpeak client identity of the user
	 */
	public static void ClearTeamSpeakIdentity ()
	{
		// Clears both the cached value and the stored one. After StopClient, the next
		// CreateNewConnection sees an empty identity and creates a new one, which is stored in
		// place of the old.
		TeamSpeakClientLifeline.identity = string.Empty;
		PlayerPrefs.SetString ("ts3_identity", string.Empty);
	}

	/*
	 * Initializes the TeamSpeak client library and assigns our callback function
	 * to the library
	 */
	public bool InitClient ()
	{
		// Runs once until StopClient destroys the library and clears the flag, so an InitClient
		// after a stop runs InitClientLib again.
		if (!TeamSpeakClientLifeline.cbsInitialized) {
			// Both callback structures are reset to default before Init fills cbs. cbs_rare is not
			// passed to Init here.
			TeamSpeakClientLifeline.cbs = default(ClientUIFunctions);
			TeamSpeakClientLifeline.cbs_rare = default(ClientUIFunctionsRare);
			TeamSpeakCallbacks.Init (ref TeamSpeakClientLifeline.cbs);
			// Loads the native library through the Java wrapper's static InitClientLib. That call
			// returns no status to this code.
			teamSpeakWrapper = new AndroidJavaClass("com.teamspeak.unity.TeamSpeakWrapper");
			teamSpeakWrapper.CallStatic("InitClientLib");
			uint error = 0;
			if (error != Error.ERROR_ok) 
			{
				LogError (error);
				return false;
			}
			// Set only after the Java initialisation, so a second InitClient skips all of the
			// above and just returns true.
			TeamSpeakClientLifeline.cbsInitialized = true;
		}
		return true;
	}

	/*
	 * Creates a new client instance and loads available sound devices. Also loads/creates the local user's identity
	 */
	public bool CreateNewConnection ()
	{
		// Needs InitClient to have run. If the client is already started, this block is skipped
		// and no second handler is spawned.
		if (!TeamSpeakClientLifeline.started && cbsInitialized) {
			// On success the new handle is written into scHandlerID. On failure nothing else is
			// opened and false is returned with started still false.
			uint error = TeamSpeakInterface.ts3client_spawnNewServerConnectionHandler (0, out scHandlerID);

			if (error != Error.ERROR_ok) {
				LogError (error);
				return false;
			}
			// Registers a custom device with id "Android". Going by the parameter order of
			// RegisterCustomDevice below, both capture and playback use 48000 Hz and 1 channel. A
			// failure is logged but setup continues.
			error = TeamSpeakInterface.ts3client_registerCustomDevice ("Android", "Android device name", 48000, 1, 48000, 1);
			if (error != Error.ERROR_ok) 
			{			
				LogError (error);
			}

			// Activates capture on the new handler before the device is opened. Its result is not
			// checked.
			TeamSpeakInterface.ts3client_activateCaptureDevice (this.scHandlerID);
			// Opens the device registered above in the "custom" mode under the id "Android".
			// Failures here and for playback below are logged but are not fatal.
			error = TeamSpeakInterface.ts3client_openCaptureDevice (this.scHandlerID, "custom", "Android");
			if (error != Error.ERROR_ok) 
			{			
				LogError (error);
			}
			error = TeamSpeakInterface.ts3client_openPlaybackDevice (this.scHandlerID, "custom", "Android");
			if (error != Error.ERROR_ok) 
			{			
				LogError (error);
			}
			// Reads the identity stored on an earlier launch. A missing key yields an empty
			// string, which sends control into the creation loop below.
			identity = PlayerPrefs.GetString("ts3_identity", string.Empty);
			// This loop repeats only while the identity is empty. The identity is stored in
			// PlayerPrefs before the native buffer is freed, so the same identity is reused on
			// later launches. If identity creation fails, started stays false and the handler,
			// with the devices opened above on it, is destroyed.
			while (identity == String.Empty) {
				IntPtr id = IntPtr.Zero;
				error = TeamSpeakInterface.ts3client_createIdentity (out id);
				if (error != Error.ERROR_ok) {
					LogError (error);
					TeamSpeakInterface.ts3client_destroyServerConnectionHandler (this.scHandlerID);
					this.scHandlerID = 0;
					return false;
				}
				// The native string is copied into a managed string before the buffer is freed, so
				// identity does not point at released memory.
				String idString = Marshal.PtrToStringAnsi (id);
				identity = String.Copy (idString);

				PlayerPrefs.SetString ("ts3_identity", identity);

				TeamSpeakInterface.ts3client_freeMemory (id);
			}
			TeamSpeakClientLifeline.started = true;
			return true;
		}
		// Reached when the guard fails. Example: a second call after a successful one returns true
		// without spawning anything; a call before InitClient returns false.
		return started && cbsInitialized;
	}

	/*
	 *  Initiates a connection to a TeamSpeak server with the given parameters
	 */
	public bool Connect (String serverAddress, uint serverPort, String serverPassword, String nickName, ref String[] defaultChannel, String defaultChannelPassword)
	{
		// Requires a started client that is not already marked connected. A second Connect while
		// connected falls through to the error log and returns false.
		if (started && !IsConnected) {
			// Uses the cached identity and the handler from CreateNewConnection. The server
			// password is the last native argument, although it is an earlier parameter of this
			// method.
			uint error = TeamSpeakInterface.ts3client_startConnection (this.scHandlerID, TeamSpeakClientLifeline.identity, serverAddress, serverPort, nickName, defaultChannel, defaultChannelPassword, serverPassword);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return false;
			}
			// Marks the client connected as soon as the request is accepted locally, before any
			// connection status event from the server arrives.
			IsConnected = true;
			return true;
		}
		// Logged through Unity whatever logErrors is set to, showing which of the three state
		// flags blocked the connect.
		Debug.LogErrorFormat("TeamSpeak Client Error while trying to connect to server, library initialized: {0}, Client Started: {1}, Currently Connected: {2}", TeamSpeakClientLifeline.cbsInitialized, TeamSpeakClientLifeline.started, IsConnected);
		return false;
	}

	/*
	 * Terminates the connection to the server
	 */
	public void Disconnect ()
	{
		// Does nothing unless started and marked connected. "GameEnded" is sent as the quit
		// message, and a failing stop is only logged.
		if (started && IsConnected) {
			uint error = TeamSpeakInterface.ts3client_stopConnection (this.scHandlerID, "GameEnded");
			if (error != Error.ERROR_ok) 
			{			
				LogError (error);
			}

		}
	}

	/*
	 * Terminates the connection to the server and destroys the client instance. Also terminates the library instance. 
	 */
	public void StopClient ()
	{
		// Order matters: disconnect, destroy the handler, then stop audio and destroy the library
		// on the Java side, and only then clear both flags. After this, InitClient and
		// CreateNewConnection must run again before Connect.
		if (started) {
			if (IsConnected)
				Disconnect ();
			// The handler is destroyed even if the disconnect request failed, and scHandlerID and
			// IsConnected are reset before the result is checked.
			uint error = TeamSpeakInterface.ts3client_destroyServerConnectionHandler (this.scHandlerID);
			this.scHandlerID = 0;
			IsConnected = false;
			if (error != Error.ERROR_ok) {				
				LogError (error);
			}

			// A fresh proxy for the same Java class is used here, so this step does not depend on
			// the field set in InitClient.
			AndroidJavaClass wrapperClass =
				new AndroidJavaClass("com.teamspeak.unity.TeamSpeakWrapper");
			wrapperClass.CallStatic("StopAudio");
			wrapperClass.CallStatic("DestroyClientLib");
			error = Error.ERROR_ok;
			if (error != Error.ERROR_ok) {
				LogError (error);
				return;
			}
			// The success message prints only while logErrors is true.
			if (logErrors)
				Debug.Log ("TeamSpeak client successfully stopped: " + this);
			// Clearing both flags lets a later InitClient run InitClientLib again and lets
			// CreateNewConnection spawn a new handler.
			TeamSpeakClientLifeline.started = false;
			TeamSpeakClientLifeline.cbsInitialized = false;

		}
	}

	/*
	 * Returns the handler ID of the current client
	 * */
	public ulong GetServerConnectionHandlerID ()
	{
		// Returns 0 when not started, the same value the handler field holds after StopClient.
		if (started)
			return this.scHandlerID;
		return 0;
	}

	/// <summary>
	/// Goes through the Java wrapper proxy set in InitClient; the call is skipped before
	/// CreateNewConnection has succeeded.
	/// </summary>
	public void StartAudio()
	{
		if (started) 
		{
			teamSpeakWrapper.CallStatic("StartAudio");
		}	
	}

	public void StopAudio()
	{
		if (started) 
		{
			teamSpeakWrapper.CallStatic("StopAudio");
		}	
	}

	/// <summary>
	/// Returns 0 both when not started and when the native call fails, so a 0 alone does not tell
	/// these cases apart from a genuine status of 0.
	/// </summary>
	public int GetConnectionStatus()
	{
		if (started) {
			int res = 0;
			uint error = TeamSpeakInterface.ts3client_getConnectionStatus(this.scHandlerID, out res);
			if(error != Error.ERROR_ok)
			{
				LogError(error);
				return 0;
			}
			return res;
		}
		return 0;
	}

	/// <summary>
	/// Gated on started even though the native call takes no handler, so it returns 0 before
	/// CreateNewConnection.
	/// </summary>
	public ulong GetClientLibVersionNumber()
	{
		if (started) {
			ulong res = 0;
			uint error = TeamSpeakInterface.ts3client_getClientLibVersionNumber(out res);
			if(error != Error.ERROR_ok)
			{
				LogError(error);
				return 0;
			}
			return res;
		}
		return 0;
	}

	/// <summary>
	/// Adds clientID to this handler's allowed whisper senders. Failures are logged only.
	/// </summary>
	public void AllowWhispersFrom(ushort clientID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_allowWhispersFrom(this.scHandlerID, clientID);
			if(error != Error.ERROR_ok)
			{
				LogError(error);
			}
		}
	}

	public void RemoveFromAllowedWhispersFrom(ushort clientID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_removeFromAllowedWhispersFrom(this.scHandlerID, clientID);
			if(error != Error.ERROR_ok)
			{
				LogError(error);
			}
		}
	}

	/// <summary>
	/// IntPtr.Zero is passed as the native call's last argument, the same as the other request
	/// methods here.
	/// </summary>
	public void RequestClientSetWhisperList(ushort clientID, ulong[] targetChannelIDArray, ushort[] targetClientIDArray)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestClientSetWhisperList(this.scHandlerID, clientID, targetChannelIDArray, targetClientIDArray, IntPtr.Zero);
			if(error != Error.ERROR_ok)
			{
				LogError(error);
			}
		}
	}

	/// <summary>
	/// Returns null when not started or on failure. Otherwise it returns a list built from the
	/// zero-terminated array of 16-bit client IDs, which may be empty when the first entry is 0.
	/// </summary>
	public List<ushort> GetChannelClientList(ulong channelID)
	{
		if (started) {
			IntPtr clientList = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getChannelClientList(this.scHandlerID, channelID, out clientList);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return null;
			}

			/* Create and fill array */
			int i = 0;    
			List<ushort> clientIDList = new List<ushort>();
			// Walks 2-byte entries until a 0. Example: memory 5, 7, 0 gives i=0 read 5, i=2 read
			// 7, i=4 read 0 and stop, so the result is [5, 7]. The native array is freed once
			// read.
			while (Marshal.ReadInt16(clientList,i) != 0) 
			{
				clientIDList.Add((ushort)Marshal.ReadInt16(clientList,i));
				i=i+2; // Marshal does not know the length of shorts
			}
			TeamSpeakInterface.ts3client_freeMemory(clientList); /* Release array */
			return clientIDList;
		}
		return null;
	}

	/// <summary>
	/// Has no started check and passes scHandlerID as it is. On failure it logs and still returns
	/// whatever the native call left in clientID.
	/// </summary>
	public ushort GetClientID()
	{
		ushort clientID = 0;
		uint error = TeamSpeakInterface.ts3client_getClientID(this.scHandlerID, out clientID);
		if (error != Error.ERROR_ok) 
		{
			LogError (error);
		}
		return clientID;
	}

	/// <summary>
	/// Not gated on started and needs no handler. Returns null on failure, otherwise a managed copy
	/// of the version string, whose native buffer is then freed.
	/// </summary>
	public string GetClientLibVersion ()
	{
		IntPtr result = IntPtr.Zero;
		uint error = TeamSpeakInterface.ts3client_getClientLibVersion (out result);
		if (error != Error.ERROR_ok) 
		{
			LogError (error);
			return null;
		}
		String libString = Marshal.PtrToStringAnsi (result);
		String output = String.Copy (libString);
		TeamSpeakInterface.ts3client_freeMemory (result);
		return output;
	}

	/// <summary>
	/// On failure the error is logged, but the value the native call left in channelID is still
	/// returned. It returns 0 only when not started.
	/// </summary>
	public ulong GetChannelOfClient(ushort clientID)
	{
		if (started) {
			ulong channelID;
			uint error = TeamSpeakInterface.ts3client_getChannelOfClient(this.scHandlerID, clientID, out channelID);
			if (error != Error.ERROR_ok) 
			{
				LogError (error);
			}
			return channelID;
		}
		return 0;
	}

	/// <summary>
	/// Only sends the request. The description itself is read later through
	/// GetChannelVariableAsString.
	/// </summary>
	public void RequestChannelDescription(ulong channelID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestChannelDescription(this.scHandlerID, channelID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Returns null when not started or on failure. On success the native string is copied and then
	/// freed, so the returned string stays valid.
	/// </summary>
	public string GetChannelVariableAsString(ulong channelID, ChannelProperties property)
	{
		if (started) {
			IntPtr result = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getChannelVariableAsString(this.scHandlerID, channelID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return null;
			}
			String unsafeString = Marshal.PtrToStringAnsi (result);
			String output = String.Copy (unsafeString);
			TeamSpeakInterface.ts3client_freeMemory (result);
			return output;
		}
		return null;
	}

	/// <summary>
	/// Returns 0 when not started or on failure, so a stored value of 0 cannot be told apart from
	/// an error.
	/// </summary>
	public ulong GetChannelVariableAsUInt64(ulong channelID, ChannelProperties property)
	{
		if (started) {
			ulong result = 0;
			uint error = TeamSpeakInterface.ts3client_getChannelVariableAsUInt64(this.scHandlerID, channelID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return 0;
			}
			return result;
		}
		return 0;
	}

	public int GetChannelVariableAsInt(ulong channelID, ChannelProperties property)
	{
		if (started) {
			int result = 0;
			uint error = TeamSpeakInterface.ts3client_getChannelVariableAsInt(this.scHandlerID, channelID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return 0;
			}
			return result;
		}
		return 0;
	}

	/// <summary>
	/// This setter and the two below only change values for channelID; FlushChannelUpdates sends
	/// them for an existing channel.
	/// </summary>
	public void SetChannelVariableAsInt(ulong channelID, ChannelProperties property, int newValue)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setChannelVariableAsInt (this.scHandlerID, channelID, property, newValue);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void SetChannelVariableAsUInt64(ulong channelID, ChannelProperties property, ulong newValue)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setChannelVariableAsUInt64 (this.scHandlerID, channelID, property, newValue);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void SetChannelVariableAsString(ulong channelID, ChannelProperties property, String newValue)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setChannelVariableAsString (this.scHandlerID, channelID, property, newValue);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Builds a list from the zero-terminated array of 64-bit channel IDs. Returns null when not
	/// started or on failure, and an empty list if the first entry is 0.
	/// </summary>
	public List<ulong> GetChannelList()
	{
		if (started) {
			IntPtr idList = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getChannelList (this.scHandlerID, out idList);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return null;
			}

			/* Create and fill array */
			int i= 0;    
			List<ulong> channelIDList = new List<ulong>();
			// The end test reads a pointer-sized value, while each entry is read as 8 bytes and i
			// moves by 8. Example: entries 1, 4, 0 produce [1, 4].
			while (Marshal.ReadIntPtr(idList,i) != IntPtr.Zero) 
			{
				channelIDList.Add((ulong)Marshal.ReadInt64(idList, i));
				i=i+8; // Marshal does not know the length of int64
			}
			TeamSpeakInterface.ts3client_freeMemory(idList); /* Release array */
			return channelIDList;
		}
		return null;
	}

	/// <summary>
	/// names is a channel path whose last element must be an empty string, for example { "Lobby",
	/// "Sub", "" }. A null or empty array, or a last element that is not empty, returns
	/// ulong.MaxValue; not started returns 0.
	/// </summary>
	public ulong GetChannelIDFromChannelNames(string[] names)
	{
		if (started) {
			if(names == null || names.Length == 0)
			{
				Debug.Log ("Error:GetChannelIDFromChannelNames failed, names is empty");
				return ulong.MaxValue;
			}
			if(names[names.Length-1] != System.String.Empty)
			{
				Debug.Log ("Error:GetChannelIDFromChannelNames failed, names is empty");
				return ulong.MaxValue;
			}
			// The starting value is overwritten by the out parameter. A native failure replaces it
			// with ulong.MaxValue, the same value used for bad input.
			ulong channelID = 20;
			uint error = TeamSpeakInterface.ts3client_getChannelIDFromChannelNames(this.scHandlerID, names, out channelID);
			if (error != Error.ERROR_ok) {
				channelID = ulong.MaxValue;
				LogError (error);
			}
			return channelID;
		}
		return 0;
	}
		
	/// <summary>
	/// Sends the changes made by the SetChannelVariable* methods for channelID. Failures are logged
	/// only.
	/// </summary>
	public void FlushChannelUpdates(ulong channelID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_flushChannelUpdates(this.scHandlerID, channelID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Takes the parent channel's ID rather than a channel ID. Failures are logged only.
	/// </summary>
	public void FlushChannelCreation(ulong parentID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_flushChannelCreation (this.scHandlerID, parentID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Returns 0 when not started or on failure, so 0 is also what a failed lookup looks like.
	/// </summary>
	public ulong GetParentChannelOfChannel(ulong channelID)
	{
		if (started) {
			ulong parentChannel;
			uint error = TeamSpeakInterface.ts3client_getParentChannelOfChannel (this.scHandlerID, channelID, out parentChannel);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return 0;
			}
			return parentChannel;
		}
		return 0;
	}

	/// <summary>
	/// The whole ID array is passed in one request. A failed request is logged but not retried.
	/// </summary>
	public void RequestChannelSubscribe(ulong[] channelIDs)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestChannelSubscribe (this.scHandlerID, channelIDs, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void RequestChannelUnsubscribe(ulong[] channelIDs)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestChannelUnsubscribe (this.scHandlerID, channelIDs, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void RequestChannelSubscribeAll()
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestChannelSubscribeAll (this.scHandlerID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void RequestChannelUnsubscribeAll()
	{
		if (started) {		
			uint error = TeamSpeakInterface.ts3client_requestChannelUnsubscribeAll (this.scHandlerID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void RequestServerVariables()
	{
		if (started) {		
			uint error = TeamSpeakInterface.ts3client_requestServerVariables (this.scHandlerID);
			if (error != Error.ERROR_ok) 
			{
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Only requests fresh data from the server. The values are read afterwards with the
	/// GetClientVariable* methods.
	/// </summary>
	public void RequestClientVariables(ushort clientID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestClientVariables (this.scHandlerID, clientID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public string GetClientVariableAsString(ushort clientID, ClientProperties property)
	{
		if (started) {
			IntPtr result = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getClientVariableAsString (this.scHandlerID, clientID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return null;
			}
			String unsafeString = Marshal.PtrToStringAnsi (result);
			String output = String.Copy (unsafeString);
			TeamSpeakInterface.ts3client_freeMemory (result);
			return output;
		}
		return null;
	}


	/// <summary>
	/// Reads properties of this client itself, so no client ID is needed. Null comes back when not
	/// started or on failure.
	/// </summary>
	public string GetClientSelfVariableAsString(ClientProperties property)
	{
		if (started) {
			IntPtr result = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getClientSelfVariableAsString (this.scHandlerID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return null;
			}
			String unsafeString = Marshal.PtrToStringAnsi (result);
			String output = String.Copy (unsafeString);
			TeamSpeakInterface.ts3client_freeMemory (result);
			return output;
		}
		return null;
	}

	/// <summary>
	/// Returns 0 when not started or on failure.
	/// </summary>
	public ulong  GetClientVariableAsUInt64(ushort clientID, ClientProperties property)
	{
		if (started) {
			ulong result = 0;
			uint error = TeamSpeakInterface.ts3client_getClientVariableAsUInt64 (this.scHandlerID, clientID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return 0;
			}
			return result;
		}
		return 0;
	}

	public int  GetClientSelfVariableAsInt(ClientProperties property)
	{
		if (started) {
			int result = 0;
			uint error = TeamSpeakInterface.ts3client_getClientSelfVariableAsInt (this.scHandlerID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return 0;
			}
			return result;
		}
		return 0;
	}

	public int GetClientVariableAsInt(ushort clientID, ClientProperties property)
	{
		if (started) {
			int result = 0;
			uint error = TeamSpeakInterface.ts3client_getClientVariableAsInt (this.scHandlerID, clientID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return 0;
			}
			return result;
		}
		return 0;
	}

	/// <summary>
	/// Changes a property of this client itself; FlushClientSelfUpdates sends the changes.
	/// </summary>
	public void SetClientSelfVariableAsInt(ClientProperties property, int newValue)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setClientSelfVariableAsInt (this.scHandlerID, property, newValue);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void SetClientSelfVariableAsString(ClientProperties property, String newValue)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setClientSelfVariableAsString (this.scHandlerID, property, newValue);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void FlushClientSelfUpdates()
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_flushClientSelfUpdates (this.scHandlerID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Returns a managed copy of the server property and frees the native buffer. Null comes back
	/// when not started or on failure.
	/// </summary>
	public string GetServerVariableAsString(VirtualServerProperties property)
	{
		if (started) {
			IntPtr result = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getServerVariableAsString (this.scHandlerID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return null;
			}
			String unsafeString = Marshal.PtrToStringAnsi (result);
			String output = String.Copy (unsafeString);
			TeamSpeakInterface.ts3client_freeMemory (result);
			return output;  
		}
		return null;
	}

	public ulong  GetServerVariableAsUInt64(VirtualServerProperties property)
	{
		if (started) {
			ulong result = 0;
			uint error = TeamSpeakInterface.ts3client_getServerVariableAsUInt64 (this.scHandlerID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return 0;
			}
			return result;
		}
		return 0;
	}

	public int  GetServerVariableAsInt(VirtualServerProperties property)
	{
		if (started) {
			int result = 0;
			uint error = TeamSpeakInterface.ts3client_getServerVariableAsInt (this.scHandlerID, property, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return 0;
			}
			return result;
		}
		return 0;
	}

	/// <summary>
	/// Same zero-terminated 16-bit walk as GetChannelClientList, but over every client the handler
	/// knows of rather than one channel.
	/// </summary>
	public List<ushort> GetClientList()
	{
		if (started) {
			IntPtr clientList = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getClientList (this.scHandlerID, out clientList);
			if (error != Error.ERROR_ok) {
				LogError (error);
				return null;
			}

			/* Create and fill array */
			int i = 0;    
			List<ushort> clientIDList = new List<ushort>();
			while (Marshal.ReadInt16(clientList,i) != 0) 
			{
				clientIDList.Add((ushort)Marshal.ReadInt16(clientList,i));
				i=i+2; // Marshal does not know the length of shorts
			}
			TeamSpeakInterface.ts3client_freeMemory(clientList); /* Release array */
			return clientIDList;
		}
		return null;
	}

	/// <summary>
	/// kickReason is passed to the server unchanged. The result arrives only as a logged error code
	/// if the request fails.
	/// </summary>
	public void RequestClientKickFromChannel(ushort clientID, string kickReason)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestClientKickFromChannel (this.scHandlerID, clientID, kickReason, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void RequestClientKickFromServer(ushort clientID, string kickReason)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestClientKickFromServer (this.scHandlerID, clientID, kickReason, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// password is passed with the move request for the target channel.
	/// </summary>
	public void RequestClientMove(ushort clientID, ulong newChannelID, string password)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestClientMove (this.scHandlerID, clientID, newChannelID, password, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}


	/// <summary>
	/// All IDs go in one request, and the unmute below takes the same form.
	/// </summary>
	public void RequestMuteClients(ushort[] clientIDs)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestMuteClients (this.scHandlerID, clientIDs, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void RequestUnmuteClients(ushort[] clientIDs)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestUnmuteClients (this.scHandlerID, clientIDs, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Sends message to channelID. Failures are logged only.
	/// </summary>
	public void RequestSendChannelTextMsg(string message, ulong channelID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestSendChannelTextMsg (this.scHandlerID, message, channelID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void RequestSendServerTextMsg(string message)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestSendServerTextMsg (this.scHandlerID, message, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void RequestSendPrivateTextMsg(string message, ushort clientID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_requestSendPrivateTextMsg (this.scHandlerID, message, clientID, IntPtr.Zero);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Splits the transform into position, forward and up vectors and forwards them to the overload
	/// below, which checks started again.
	/// </summary>
	public void SystemSet3DListenerAttributes(Transform transform)
	{
		if (started) {
			SystemSet3DListenerAttributes(transform.position, transform.forward, transform.up);
		}
	}

	/// <summary>
	/// Copies each Unity vector field by field into the native vector struct before passing all
	/// three to the library.
	/// </summary>
	public void SystemSet3DListenerAttributes(Vector3 position, Vector3 forward, Vector3 up)
	{
		if (started) {
			TeamSpeakInterface.TS3_VECTOR pos_vector = new TeamSpeakInterface.TS3_VECTOR();
			pos_vector.x = position.x;
			pos_vector.y = position.y;
			pos_vector.z = position.z;

			TeamSpeakInterface.TS3_VECTOR forward_vector = new TeamSpeakInterface.TS3_VECTOR();
			forward_vector.x = forward.x;
			forward_vector.y = forward.y;
			forward_vector.z = forward.z;

			TeamSpeakInterface.TS3_VECTOR up_vector = new TeamSpeakInterface.TS3_VECTOR();
			up_vector.x = up.x;
			up_vector.y = up.y;
			up_vector.z = up.z;
			uint error = TeamSpeakInterface.ts3client_systemset3DListenerAttributes (this.scHandlerID, out pos_vector, out forward_vector, out up_vector);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Both factors are passed through unchanged, with no range checks.
	/// </summary>
	public void SystemSet3DSettings(float distanceFactor, float rolloffScale)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_systemset3DSettings (this.scHandlerID, distanceFactor, rolloffScale);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Copies the position into the native vector struct for the client in clientID.
	/// </summary>
	public void ChannelSet3DAttributes(ushort clientID, Vector3 position)
	{
		if (started) {
			TeamSpeakInterface.TS3_VECTOR pos_vector = new TeamSpeakInterface.TS3_VECTOR();
			pos_vector.x = position.x;
			pos_vector.y = position.y;
			pos_vector.z = position.z;
			uint error = TeamSpeakInterface.ts3client_channelset3DAttributes (this.scHandlerID, clientID, out pos_vector);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Frees only while started. Otherwise the pointer is left unreleased.
	/// </summary>
	public void FreeMemory(IntPtr memoryPointer)
	{
		if (started) 
		{
			TeamSpeakInterface.ts3client_freeMemory (memoryPointer);
		}
	}

	/*
	 * Opens the capture device with the given mode ID
	 *
	 */ 
	public void OpenCaptureDevice(String modeID, string captureDevice)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_openCaptureDevice (scHandlerID, modeID, captureDevice);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/*
	 * Opens the playback device with the given mode ID
	 */
	public void OpenPlaybackDevice(String modeID, String playbackDevice)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_openPlaybackDevice (scHandlerID, modeID, playbackDevice);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}


	/// <summary>
	/// Unlike LogError, this does not record or print anything. It returns null when not started or
	/// when the lookup itself fails.
	/// </summary>
	public string GetErrorMessage(uint error) 
	{
		string errorMessage = null;
		if (started) {
			IntPtr errMessage = IntPtr.Zero;
			if (TeamSpeakInterface.ts3client_getErrorMessage (error, out errMessage) == Error.ERROR_ok) 
			{
				String unsafeMessage = Marshal.PtrToStringAnsi(errMessage);
				errorMessage = String.Copy (unsafeMessage);
				TeamSpeakInterface.ts3client_freeMemory (errMessage);
			}
		}
		return errorMessage;
	}

	/// <summary>
	/// deviceID must name a registered custom device, such as the "Android" device that
	/// CreateNewConnection registers. samples is passed along with buffer.
	/// </summary>
	public void AcquireCustomPlaybackData(String deviceID, short[] buffer, int samples)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_acquireCustomPlaybackData (deviceID, buffer, samples);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Pushes samples from buffer into the custom capture device named by deviceID. Does nothing
	/// until started.
	/// </summary>
	public void ProcessCustomCaptureData(String deviceID, short[] buffer, int samples)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_processCustomCaptureData (deviceID, buffer, samples);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}


	/*
	 * Activates the capture device
	 */ 
	public void ActivateCaptureDevice()
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_activateCaptureDevice (this.scHandlerID);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/*
	 * Closes the capture device
	 */ 
	public void CloseCaptureDevice()
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_closeCaptureDevice (this.scHandlerID);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/*
	 * Closes the playback device
	 */
	public void ClosePlaybackDevice()
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_closePlaybackDevice (this.scHandlerID);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void CloseWaveFileHandle(ulong waveHandler)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_closeWaveFileHandle (this.scHandlerID, waveHandler);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Returns null when not started or on failure. A successful result is copied and then the
	/// native buffer is freed.
	/// </summary>
	public string GetDefaultCaptureMode()
	{
		string result = null;
		if (started) {
			IntPtr modeID = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getDefaultCaptureMode (out modeID);
			if (error == Error.ERROR_ok) {
				String unsafeMessage = Marshal.PtrToStringAnsi(modeID);
				result = String.Copy (unsafeMessage);
				TeamSpeakInterface.ts3client_freeMemory (modeID);
			} else {
				LogError (error);
			}
		}
		return result;
	}

	/// <summary>
	/// The out pointer refers to two string pointers: the name at offset 0 and the ID at one
	/// pointer size further, which Marshal.SizeOf of an IntPtr gives as 8 bytes on 64-bit and 4 on
	/// 32-bit. Both strings and the array are freed after copying.
	/// </summary>
	public TeamSpeakSoundDevice GetDefaultCaptureDevice(String modeID)
	{
		TeamSpeakSoundDevice result = null;
		if (started) {
			IntPtr outputDeviceArray = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getDefaultCaptureDevice (modeID, out outputDeviceArray);
			if (error == Error.ERROR_ok) {

				int ptrsize = Marshal.SizeOf(outputDeviceArray);
				IntPtr deviceName = Marshal.ReadIntPtr(outputDeviceArray);
				IntPtr deviceID =   Marshal.ReadIntPtr(outputDeviceArray, ptrsize); 

				String unsafeMessage = Marshal.PtrToStringAnsi(deviceID);
				String id = String.Copy (unsafeMessage);

				unsafeMessage = Marshal.PtrToStringAnsi(deviceName);
				String name = String.Copy (unsafeMessage);

				result = new TeamSpeakSoundDevice(name, id);

				TeamSpeakInterface.ts3client_freeMemory (deviceName);
				TeamSpeakInterface.ts3client_freeMemory (deviceID);
				TeamSpeakInterface.ts3client_freeMemory (outputDeviceArray);

			} else {
				LogError (error);
			}
		}
		return result;
	}

	public List<String> GetCaptureModeList()
	{
		List<String> result = new List<String>();
		if (started) {
			IntPtr modeIDList = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getCaptureModeList (out modeIDList);
			if (error == Error.ERROR_ok) {

				// The mode list is an array of string pointers ending in a null pointer. Each
				// string is freed as soon as it has been copied, the outer array after the loop.
				// The loop stops at 100 entries even if no null pointer has been found.
				int structSize = Marshal.SizeOf (modeIDList);
				IntPtr modeID = Marshal.ReadIntPtr (modeIDList);
				int counter = 0;
				while (modeID != IntPtr.Zero && counter < 100) {
					String unsafeString = Marshal.PtrToStringAnsi (modeID);
					String id = String.Copy (unsafeString);
					TeamSpeakInterface.ts3client_freeMemory (modeID);
					result.Add (id);
					counter++;
					modeID = Marshal.ReadIntPtr (modeIDList, (counter * structSize)); 
				}
				TeamSpeakInterface.ts3client_freeMemory (modeIDList);
			} else {
				LogError (error);
			}
		}
		return result;
	}

	public List<TeamSpeakSoundDevice> GetCaptureDeviceList(String modeID)
	{
		// Returns an empty list, not null, when not started or on failure.
		List<TeamSpeakSoundDevice> result = new List<TeamSpeakSoundDevice>();
		if (started) {
			IntPtr outputDeviceArray;
			uint error = TeamSpeakInterface.ts3client_getCaptureDeviceList (modeID, out outputDeviceArray);

			if (error != Error.ERROR_ok) 
			{
				LogError (error);
			}
			else 
			{
				// A record holds two pointers, the name first and the ID one pointer size after
				// it. The outer array holds pointers to these records and ends at a null pointer.
				int structSize = Marshal.SizeOf(outputDeviceArray);
				int counter = 0;
				IntPtr deviceStructPtr = Marshal.ReadIntPtr(outputDeviceArray);
				while (deviceStructPtr != IntPtr.Zero && counter < 100)
				{
					IntPtr deviceName = Marshal.ReadIntPtr (deviceStructPtr);
					String  unsafeString = Marshal.PtrToStringAnsi (deviceName);
					String deviceNameString = String.Copy (unsafeString);
					IntPtr deviceID = Marshal.ReadIntPtr (deviceStructPtr, structSize);
					unsafeString = Marshal.PtrToStringAnsi(deviceID);
					String deviceIDString = String.Copy (unsafeString);
					result.Add(new TeamSpeakSoundDevice(deviceNameString, deviceIDString));
					// Both strings and the record are freed as soon as they are copied; the outer
					// array is freed after the loop. Like the mode lists, the walk stops at 100
					// entries.
					TeamSpeakInterface.ts3client_freeMemory (deviceName);
					TeamSpeakInterface.ts3client_freeMemory (deviceID);
					TeamSpeakInterface.ts3client_freeMemory (deviceStructPtr);

					counter++;
					deviceStructPtr = Marshal.ReadIntPtr (outputDeviceArray, (counter * structSize)); 
				}
				TeamSpeakInterface.ts3client_freeMemory (outputDeviceArray); /* Release array */
			}

		}
		return result;
	}

	/*
	 * Collects information about the currently used capture hardware
	 */ 
	public void GetCurrentCaptureDeviceName(out String deviceName, out int isDefault)
	{
		// Both outputs get defaults before the started check, so callers see null and 0 when not
		// started.
		deviceName = null;
		isDefault = 0;
		if (started) {
			IntPtr name = IntPtr.Zero;
			// isDefault is written straight by the native call. deviceName is filled only on
			// success.
			uint error = TeamSpeakInterface.ts3client_getCurrentCaptureDeviceName (this.scHandlerID, out name, out isDefault);
			if (error == Error.ERROR_ok) {
				String unsafeString = Marshal.PtrToStringAnsi (name);
				deviceName = String.Copy (unsafeString);
				TeamSpeakInterface.ts3client_freeMemory (name);
			} else {
				LogError (error);
			}
		}
	}

	/*
	 * Collects information about the currently used capture mode
	 */ 
	public String GetCurrentCaptureMode()
	{
		// Returns this handler's capture mode as a managed copy, or null when not started or on
		// failure.
		String result = null;
		if (started) {
			IntPtr mode = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getCurrentCaptureMode (this.scHandlerID, out mode);
			if (error == Error.ERROR_ok) {
				String unsafeString = Marshal.PtrToStringAnsi (mode);
				result = String.Copy (unsafeString);
				TeamSpeakInterface.ts3client_freeMemory (mode);
			} else {
				LogError (error);
			}
		}
		return result;
	}


	/// <summary>
	/// Returns null when not started or on failure. The mode string is copied before its buffer is
	/// freed.
	/// </summary>
	public String GetDefaultPlayBackMode()
	{
		String result = null;
		if (started) {
			IntPtr mode = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getDefaultPlayBackMode (out mode);
			if (error == Error.ERROR_ok) {
				String unsafeString = Marshal.PtrToStringAnsi (mode);
				result = String.Copy (unsafeString);
				TeamSpeakInterface.ts3client_freeMemory (mode);
			} else {
				LogError (error);
			}
		}
		return result;
	}

	/// <summary>
	/// Same two-pointer layout as GetDefaultCaptureDevice: the name at offset 0 and the ID at one
	/// pointer size. All three native allocations are freed.
	/// </summary>
	public TeamSpeakSoundDevice GetDefaultPlaybackDevice(String modeID)
	{
		TeamSpeakSoundDevice result = null;
		if (started) {
			IntPtr outputDeviceArray = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getDefaultPlaybackDevice (modeID, out outputDeviceArray);
			if (error == Error.ERROR_ok) {

				int ptrsize = Marshal.SizeOf(outputDeviceArray);
				IntPtr deviceName = Marshal.ReadIntPtr(outputDeviceArray);
				IntPtr deviceID =   Marshal.ReadIntPtr(outputDeviceArray, ptrsize); 

				String unsafeMessage = Marshal.PtrToStringAnsi(deviceID);
				String id = String.Copy (unsafeMessage);

				unsafeMessage = Marshal.PtrToStringAnsi(deviceName);
				String name = String.Copy (unsafeMessage);

				result = new TeamSpeakSoundDevice(name, id);

				TeamSpeakInterface.ts3client_freeMemory (deviceName);
				TeamSpeakInterface.ts3client_freeMemory (deviceID);
				TeamSpeakInterface.ts3client_freeMemory (outputDeviceArray);

			} else {
				LogError (error);
			}
		}
		return result;
	}

	/// <summary>
	/// Same null-terminated walk as GetCaptureModeList, capped at 100 entries, with each mode
	/// string freed once it is copied.
	/// </summary>
	public List<String> GetPlaybackModeList()
	{
		List<String> result = new List<String>();
		if (started) {
			IntPtr modeIDList = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getPlaybackModeList (out modeIDList);
			if (error == Error.ERROR_ok) {

				int structSize = Marshal.SizeOf (modeIDList);
				IntPtr modeID = Marshal.ReadIntPtr (modeIDList);
				int counter = 0;
				while (modeID != IntPtr.Zero && counter < 100) {
					String unsafeString = Marshal.PtrToStringAnsi (modeID);
					String id = String.Copy (unsafeString);
					TeamSpeakInterface.ts3client_freeMemory (modeID);
					result.Add (id);
					counter++;
					modeID = Marshal.ReadIntPtr (modeIDList, (counter * structSize)); 
				}
				TeamSpeakInterface.ts3client_freeMemory (modeIDList);
			} else {
				LogError (error);
			}
		}
		return result;
	}

	/// <summary>
	/// Same layout and cleanup as GetCaptureDeviceList. Returns an empty list when not started or
	/// on failure.
	/// </summary>
	public List<TeamSpeakSoundDevice> GetPlaybackDeviceList(String modeID)
	{
		List<TeamSpeakSoundDevice> result = new List<TeamSpeakSoundDevice>();
		if (started) {
			IntPtr outputDeviceArray;
			uint error = TeamSpeakInterface.ts3client_getPlaybackDeviceList (modeID, out outputDeviceArray);

			if (error != Error.ERROR_ok) 
			{
				LogError (error);
			}
			else 
			{
				int structSize = Marshal.SizeOf(outputDeviceArray);
				int counter = 0;
				IntPtr deviceStructPtr = Marshal.ReadIntPtr(outputDeviceArray);
				while (deviceStructPtr != IntPtr.Zero && counter < 100)
				{
					IntPtr deviceName = Marshal.ReadIntPtr (deviceStructPtr);
					String  unsafeString = Marshal.PtrToStringAnsi (deviceName);
					String deviceNameString = String.Copy (unsafeString);
					IntPtr deviceID = Marshal.ReadIntPtr (deviceStructPtr, structSize);
					unsafeString = Marshal.PtrToStringAnsi(deviceID);
					String deviceIDString = String.Copy (unsafeString);
					result.Add(new TeamSpeakSoundDevice(deviceNameString, deviceIDString));
					TeamSpeakInterface.ts3client_freeMemory (deviceName);
					TeamSpeakInterface.ts3client_freeMemory (deviceID);
					TeamSpeakInterface.ts3client_freeMemory (deviceStructPtr);

					counter++;
					deviceStructPtr = Marshal.ReadIntPtr (outputDeviceArray, (counter * structSize)); 
				}
				TeamSpeakInterface.ts3client_freeMemory (outputDeviceArray); /* Release array */
			}

		}
		return result;
	}

	/// <summary>
	/// Outputs default to null and 0 before the started check, so both are assigned on every path.
	/// </summary>
	public void GetCurrentPlaybackDeviceName(out String deviceName, out int isDefault)
	{
		deviceName = null;
		isDefault = 0;
		if (started) {
			IntPtr name = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getCurrentPlaybackDeviceName (this.scHandlerID, out name, out isDefault);
			if (error == Error.ERROR_ok) {
				String unsafeString = Marshal.PtrToStringAnsi (name);
				deviceName = String.Copy (unsafeString);
				TeamSpeakInterface.ts3client_freeMemory (name);
			} else {
				LogError (error);
			}
		}
	}


	/*
	 * Collects information about the current playback mode 
	 * */ 
	public String GetCurrentPlayBackMode()
	{
		// Returns null when not started or on failure.
		String result = null;
		if (started) {
			IntPtr mode = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getCurrentPlayBackMode (this.scHandlerID, out mode);
			if (error == Error.ERROR_ok) {
				String unsafeString = Marshal.PtrToStringAnsi (mode);
				result = String.Copy (unsafeString);
				TeamSpeakInterface.ts3client_freeMemory (mode);
			} else {
				LogError (error);
			}
		}
		return result;
	}


	/// <summary>
	/// The enum value's name is passed as the key string, so the member names of EncodeConfig must
	/// match the keys the library accepts.
	/// </summary>
	public String GetEncodeConfigValue(EncodeConfig ident)
	{
		String result = null;
		if (started) {
			IntPtr value = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getEncodeConfigValue (this.scHandlerID, ident.ToString(), out value);
			if (error == Error.ERROR_ok) {
				String unsafeString = Marshal.PtrToStringAnsi (value);
				result = String.Copy (unsafeString);
				TeamSpeakInterface.ts3client_freeMemory (value);
			} else {
				LogError (error);
			}
		}

		return result;
	}

	/// <summary>
	/// Returns 0.0 when not started. On failure it logs and returns whatever the native call left
	/// in result.
	/// </summary>
	public float GetPlaybackConfigValueAsFloat(PlaybackConfig ident)
	{
		float result = 0.0f;
		if (started) {
			uint error = TeamSpeakInterface.ts3client_getPlaybackConfigValueAsFloat (this.scHandlerID, ident.ToString(), out result);
			if (error == Error.ERROR_ok) {
				return result;
			} else {
				LogError (error);
			}
		}
		return result;
	}

	/*
	 * Returns the current preProcessor configuration value for the given ident 
	 * */
	public String GetPreProcessorConfigValue(PreProcessorConfig ident)
	{
		// Keys are the PreProcessorConfig member names, the same way as in GetEncodeConfigValue.
		String result = null;
		if (started) {
			IntPtr value = IntPtr.Zero;
			uint error = TeamSpeakInterface.ts3client_getPreProcessorConfigValue (this.scHandlerID, ident.ToString(), out value);
			if (error == Error.ERROR_ok) {
				String unsafeString = Marshal.PtrToStringAnsi (value);
				result = String.Copy (unsafeString);
				TeamSpeakInterface.ts3client_freeMemory (value);
			} else {
				LogError (error);
			}
		}
		return result;
	}


	/// <summary>
	/// Same key scheme as above. On failure the logged value left by the native call is returned.
	/// </summary>
	public float GetPreProcessorInfoValueFloat(PreProcessorInfo ident)
	{
		float result = 0.0f;
		if (started) {
			uint error = TeamSpeakInterface.ts3client_getPreProcessorInfoValueFloat (this.scHandlerID, ident.ToString(), out result);
			if (error == Error.ERROR_ok) {
				return result;
			} else {
				LogError (error);
			}
		}
		return result;
	}

	public void InitiateGracefulPlaybackShutdown()
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_initiateGracefulPlaybackShutdown (this.scHandlerID);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// channel defaults to an empty string and logID to 0. Nothing is logged before started.
	/// </summary>
	public void LogMessage(String message, TeamSpeakInterface.LogLevel severity, String channel = "", ulong logID = 0)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_logMessage (message, severity, channel, logID);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void PauseWaveFileHandle(ulong waveHandle, bool paused)
	{
		if (started) {
			// The bool is sent as 1 for paused and 0 for resumed.
			int pausedValue = 0;
			if (paused)
			{
				pausedValue = 1;
			}
			uint error = TeamSpeakInterface.ts3client_pauseWaveFileHandle (this.scHandlerID, waveHandle, pausedValue);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}
	
	public void PlayWaveFile(String path)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_playWaveFile (this.scHandlerID, path);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Loop is sent as 1 or 0. waveHandle is 0 when not started; on native failure it keeps
	/// whatever the call wrote.
	/// </summary>
	public void PlayWaveFileHandle(String path, bool loop, out ulong waveHandle)
	{
		if (started) {
			int loopValue = 0;
			if (loop)
			{
				loopValue = 1;
			}
			uint error = TeamSpeakInterface.ts3client_playWaveFileHandle (this.scHandlerID, path, loopValue, out waveHandle);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		} else {
			waveHandle = 0;
		}
	}

	/// <summary>
	/// Requires started, unlike the registration CreateNewConnection does before started is set, so
	/// it only adds devices after setup.
	/// </summary>
	public void RegisterCustomDevice(String deviceID, String deviceDisplayName, int capFrequency, int capChannels, int playFrequency, int playChannels)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_registerCustomDevice (deviceID, deviceDisplayName, capFrequency, capChannels, playFrequency, playChannels);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void UnregisterCustomDevice(String deviceID)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_unregisterCustomDevice (deviceID);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Copies the position into the native vector struct for the wave handle.
	/// </summary>
	public void Set3DWaveAttributes(ulong waveHandle, Vector3 position)
	{
		if (started) {
			TeamSpeakInterface.TS3_VECTOR pos_vector = new TeamSpeakInterface.TS3_VECTOR();
			pos_vector.x = position.x;
			pos_vector.y = position.y;
			pos_vector.z = position.z;
			uint error = TeamSpeakInterface.ts3client_set3DWaveAttributes (this.scHandlerID, waveHandle, out pos_vector);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void SetClientVolumeModifier(ushort clientID, float value)
	{
		if (started) {

			uint error = TeamSpeakInterface.ts3client_setClientVolumeModifier (this.scHandlerID, clientID, value);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// The bool is sent to the library as 1 or 0.
	/// </summary>
	public void SetLocalTestMode(bool enableTestMode)
	{
		if (started) {
			int testModeValue = 0;
			if (enableTestMode)
			{
				testModeValue = 1;
			}
			uint error = TeamSpeakInterface.ts3client_setLocalTestMode (this.scHandlerID, testModeValue);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Process-wide setting with no handler argument, but still skipped until started.
	/// </summary>
	public void SetLogVerbosity(TeamSpeakInterface.LogLevel verbosity)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setLogVerbosity (verbosity);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Uses the enum member name as the key, and value is passed as a string.
	/// </summary>
	public void SetPlaybackConfigValue(PlaybackConfig ident, String value)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setPlaybackConfigValue (this.scHandlerID, ident.ToString(), value);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void SetPreProcessorConfigValue(PreProcessorConfig ident, String value)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setPreProcessorConfigValue (this.scHandlerID, ident.ToString(), value);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void StartVoiceRecording()
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_startVoiceRecording (this.scHandlerID);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void StopVoiceRecording()
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_stopVoiceRecording (this.scHandlerID);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// result starts at 0. On failure the error is logged and the value the native call left is
	/// returned.
	/// </summary>
	public int GetChannelEmptySecs (ulong channelID)
	{
		int result = 0;
		if (started) {
			uint error = TeamSpeakInterface.ts3client_getChannelEmptySecs (scHandlerID, channelID, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
		return result;
	}

	/// <summary>
	/// Instance-wide limit, not tied to scHandlerID. It returns 0 when not started.
	/// </summary>
	public ulong GetInstanceSpeedLimitUp ()
	{
		ulong result = 0;
		if (started) {
			uint error = TeamSpeakInterface.ts3client_getInstanceSpeedLimitUp (out result);
			if (error != Error.ERROR_ok) 
			{
				LogError (error);
			}
		}
		return result;
	}

	public ulong GetInstanceSpeedLimitDown ()
	{
		ulong result = 0;
		if (started) {
			uint error = TeamSpeakInterface.ts3client_getInstanceSpeedLimitDown (out result);
			if (error != Error.ERROR_ok) 
			{
				LogError (error);
			}
		}
		return result;
	}

	/// <summary>
	/// Per-handler limit for scHandlerID, returned even after a logged failure.
	/// </summary>
	public ulong GetServerConnectionHandlerSpeedLimitUp ()
	{
		ulong result = 0;
		if (started) {
			uint error = TeamSpeakInterface.ts3client_getServerConnectionHandlerSpeedLimitUp (this.scHandlerID, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
		return result;
	}

	public ulong GetServerConnectionHandlerSpeedLimitDown ()
	{
		ulong result = 0;
		if (started) {
			uint error = TeamSpeakInterface.ts3client_getServerConnectionHandlerSpeedLimitDown (this.scHandlerID, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
		return result;
	}

	/// <summary>
	/// Takes a transfer ID instead of the handler. It returns 0 when not started.
	/// </summary>
	public ulong GetTransferSpeedLimit (ushort transferID)
	{
		ulong result = 0;
		if (started) {
			uint error = TeamSpeakInterface.ts3client_getTransferSpeedLimit (transferID, out result);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
		return result;
	}

	/// <summary>
	/// Sets the instance-wide upload limit; the setters below work the same way for their scope.
	/// </summary>
	public void SetInstanceSpeedLimitUp (ulong newLimit)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setInstanceSpeedLimitUp (newLimit);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void SetInstanceSpeedLimitDown (ulong newLimit)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setInstanceSpeedLimitDown (newLimit);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}


	public void SetServerConnectionHandlerSpeedLimitUp (ulong newLimit)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setServerConnectionHandlerSpeedLimitUp (this.scHandlerID, newLimit);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void SetServerConnectionHandlerSpeedLimitDown (ulong newLimit)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setServerConnectionHandlerSpeedLimitDown (this.scHandlerID, newLimit);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	public void SetTransferSpeedLimit (ushort transferID, ulong newLimit)
	{
		if (started) {
			uint error = TeamSpeakInterface.ts3client_setTransferSpeedLimit (transferID, newLimit);
			if (error != Error.ERROR_ok) {
				LogError (error);
			}
		}
	}

	/// <summary>
	/// Shared by every method. Nothing happens while logErrors is false. Otherwise it looks up the
	/// message text, records it and prints it. If the lookup fails, only the numeric code is
	/// printed and nothing is added to the list, so NoErrors can still return true.
	/// </summary>
	static void LogError (uint error)
	{
		if (TeamSpeakClientLifeline.logErrors) {
			IntPtr errMessage = IntPtr.Zero;
			if (TeamSpeakInterface.ts3client_getErrorMessage (error, out errMessage) == Error.ERROR_ok) 
			{
				String unsafeMessage = Marshal.PtrToStringAnsi(errMessage);
				String errorMessage = String.Copy (unsafeMessage);
				TeamSpeakInterface.ts3client_freeMemory (errMessage);
				TeamSpeakClientLifeline.errorMessages.Add (new TeamSpeakError (error, errorMessage));
				Debug.Log ("Error: " + errorMessage);
			} else {
				Debug.Log ("Error: " + error);
			}
		}
	}
}
