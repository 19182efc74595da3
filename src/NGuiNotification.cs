/*
 * One entry in the notification feed: an id, a type, the related user, the time and an optional
 * JSON payload.
 */
using System;

using Assets.Scripts.GamePlayObjects;
using Assets.Scripts.GamePlay.Managers;
using Assets.Scripts.GamePlayObjects.AI;
using KiiCorp.Cloud.Storage;
using JsonOrg;
using KiiCorp.Cloud.Messaging;

public class NGuiNotification {

	
	
	public string id;
	public NotiType type;
	public string relatedUser;
	public DateTime time;

	public JsonObject data;
	
	public NGuiNotification(string id, NotiType type, string relatedUser, DateTime time, JsonObject data = null)
	{
		this.id = id;
		this.type = type;
		this.relatedUser = relatedUser;
		this.time = time;
		this.data = data;
	}
	
	 /// <summary>
	 /// FriendAccept and AskedForHelp take the implicit values 2 and 3, and GameRefuse follows
	 /// GameInvite as 101.
	 /// </summary>
	 public enum NotiType
	{
		 Gift = 0, 
		 FriendRequest = 1,
		 FriendAccept,
		 AskedForHelp,
		 GameInvite = 100, 
		 GameRefuse,
	}


}
