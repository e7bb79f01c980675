/*
 * The page side of Crucible's SCORM12Driver, over the LMS's SCORM 1.2 API object ("API", on this
 * window, one of its parents or its opener). Fields travel to and from the player as one string:
 * each field is preceded by U+FDD0, and its key and value are separated by U+FDD1.
 */
var SCORM12_FIELD = "\uFDD0";
var SCORM12_VALUE = "\uFDD1";
var SCORM12_WRAPPER = "SCORM12ComponentWrapper";

/* The LMS's fields that the player restores when it opens. */
var SCORM12_OPEN_FIELDS = [
	"cmi.core.student_id", "cmi.core.student_name", "cmi.core.credit", "cmi.core.entry",
	"cmi.core.total_time", "cmi.core.lesson_mode", "cmi.launch_data",
	"cmi.suspend_data", "cmi.interactions._count"
];

var SCORM12_api = null;

function SCORM12_FindAPIIn(win) {
	var hops = 0;
	while (win && !win.API && win.parent && win.parent !== win && hops < 500) {
		win = win.parent;
		hops++;
	}
	return (win && win.API) ? win.API : null;
}

function SCORM12_GetAPI() {
	if (!SCORM12_api) {
		SCORM12_api = SCORM12_FindAPIIn(window);
		if (!SCORM12_api && window.opener) {
			SCORM12_api = SCORM12_FindAPIIn(window.opener);
		}
	}
	return SCORM12_api;
}

function SCORM12_IsTrue(result) {
	return result === true || String(result) === "true";
}

function SCORM12_Open() {
	var api = SCORM12_GetAPI();
	if (!api || !SCORM12_IsTrue(api.LMSInitialize(""))) {
		CrucibleAPI.sendMessage(SCORM12_WRAPPER, "SCORMUnavailable", "");
		return;
	}
	var data = "";
	for (var i = 0; i < SCORM12_OPEN_FIELDS.length; i++) {
		var key = SCORM12_OPEN_FIELDS[i];
		data += SCORM12_FIELD + key + SCORM12_VALUE + api.LMSGetValue(key);
	}
	CrucibleAPI.sendMessage(SCORM12_WRAPPER, "InitializeFields", data);
}

function SCORM12_Commit(data) {
	var api = SCORM12_GetAPI();
	if (!api) {
		return;
	}
	var fields = String(data).split(SCORM12_FIELD);
	for (var i = 0; i < fields.length; i++) {
		var at = fields[i].indexOf(SCORM12_VALUE);
		if (at > 0) {
			api.LMSSetValue(fields[i].substring(0, at), fields[i].substring(at + 1));
		}
	}
	api.LMSCommit("");
}

function SCORM12_Terminate() {
	var api = SCORM12_GetAPI();
	if (api) {
		api.LMSFinish("");
	}
}

function SCORM12_Close() {
	var api = SCORM12_GetAPI();
	if (api) {
		api.LMSCommit("");
		api.LMSFinish("");
	}
}
