/*
 * The page-side half of Crucible's WebAdapter: finds the player on the page and sends a message to
 * one of its named objects, such as "Crucible-WebAdapter-API" (CrucibleAPI) or the tracking
 * drivers' wrappers.
 */
var CrucibleAPI = {
	/* The player element; found on first use unless the page sets it. */
	player: null,

	findPlayer: function () {
		if (CrucibleAPI.player) {
			return CrucibleAPI.player;
		}
		var byId = document.getElementById("unityPlayer");
		if (byId && byId.SendMessage) {
			CrucibleAPI.player = byId;
			return byId;
		}
		var tags = ["embed", "object"];
		for (var t = 0; t < tags.length; t++) {
			var elements = document.getElementsByTagName(tags[t]);
			for (var i = 0; i < elements.length; i++) {
				if (elements[i].SendMessage) {
					CrucibleAPI.player = elements[i];
					return elements[i];
				}
			}
		}
		return null;
	},

	/* Calls methodName on the player's object objectName with one string; false with no player. */
	sendMessage: function (objectName, methodName, value) {
		var player = CrucibleAPI.findPlayer();
		if (!player) {
			return false;
		}
		player.SendMessage(objectName, methodName, value === undefined ? "" : String(value));
		return true;
	}
};
