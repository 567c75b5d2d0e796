/*
 * On start, fills PlayerName with a name taken from the current Photon room's custom properties.
 * The master client shows the value under key "PN" and other clients show the value under "MN".
 * The first match ends the search, and if no key matches, the text stays unchanged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class KarmaReplayMatch : MonoBehaviour {
		public Text PlayerName;

		// Use this for initialization
		void Start () {
				RoomInfo roomToReuse = new RoomInfo(PhotonNetwork.room.name, PhotonNetwork.room.customProperties);
				ExitGames.Client.Photon.Hashtable hash = roomToReuse.customProperties;
				if(PhotonNetwork.isMasterClient)
				{
						foreach ( System.Collections.DictionaryEntry entry in hash)
						{
								if(entry.Key.ToString()=="PN"){
										PlayerName.text = (string)entry.Value;
										break;
								}
						}
				}
				else
				{
						foreach ( System.Collections.DictionaryEntry entry in hash)
						{
								if(entry.Key.ToString()=="MN"){
										PlayerName.text = (string)entry.Value;
										break;
								}
						}
				}
		}
}
