// The page scripts WebAdapter hands to the page, run in a page made here with an LMS API object
// and a player of this test's own.
const test = require('node:test');
const assert = require('node:assert');
const fs = require('node:fs');
const path = require('node:path');
const vm = require('node:vm');

const resources = path.join(__dirname, '..', '..', 'Crucible', 'Resources');
const scripts = ['Web/Crucible-API.js', 'Tracking/SCORM12-API-ancient.js']
	.map((name) => fs.readFileSync(path.join(resources, name), 'utf8'));

function page(api) {
	const messages = [];
	const player = { SendMessage: (object, method, value) => messages.push([object, method, value]) };
	const calls = [];
	const parent = {};
	if (api) {
		parent.API = {};
		for (const name of Object.keys(api)) {
			parent.API[name] = (...args) => { calls.push([name, ...args]); return api[name](...args); };
		}
	}
	const window = { parent };
	window.window = window;
	window.document = {
		getElementById: () => null,
		getElementsByTagName: (tag) => (tag === 'embed' ? [player] : []),
	};
	const context = vm.createContext(window);
	for (const script of scripts) vm.runInContext(script, context);
	return { context, messages, calls };
}

const lms = {
	LMSInitialize: () => 'true',
	LMSGetValue: (key) => ({ 'cmi.core.student_name': 'Ada', 'cmi.suspend_data': 'colour\uFDD3red', 'cmi.interactions._count': '2' })[key] || '',
	LMSSetValue: () => 'true',
	LMSCommit: () => 'true',
	LMSFinish: () => 'true',
};

test('Open sends the LMS fields to the player', () => {
	const p = page(lms);
	vm.runInContext('SCORM12_Open()', p.context);
	assert.deepStrictEqual(p.calls[0], ['LMSInitialize', '']);
	assert.strictEqual(p.messages.length, 1);
	const [object, method, data] = p.messages[0];
	assert.strictEqual(object, 'SCORM12ComponentWrapper');
	assert.strictEqual(method, 'InitializeFields');
	const fields = Object.fromEntries(data.split('\uFDD0').filter((f) => f).map((f) => f.split('\uFDD1')));
	assert.strictEqual(fields['cmi.core.student_name'], 'Ada');
	assert.strictEqual(fields['cmi.suspend_data'], 'colour\uFDD3red');
	assert.strictEqual(fields['cmi.interactions._count'], '2');
	assert.strictEqual(fields['cmi.core.lesson_mode'], '');
});

test('Commit sets each field, then commits; Terminate and Close finish', () => {
	const p = page(lms);
	// The player writes the call as a quoted script string, escaped as SCORM12Driver.Commit does.
	vm.runInContext("SCORM12_Commit('\uFDD0cmi.core.score.raw\uFDD185\uFDD0cmi.suspend_data\uFDD1note\uFDD3it\\'s\\nfine')", p.context);
	assert.deepStrictEqual(p.calls, [
		['LMSSetValue', 'cmi.core.score.raw', '85'],
		['LMSSetValue', 'cmi.suspend_data', "note\uFDD3it's\nfine"],
		['LMSCommit', ''],
	]);
	p.calls.length = 0;
	vm.runInContext('SCORM12_Terminate(); SCORM12_Close()', p.context);
	assert.deepStrictEqual(p.calls, [['LMSFinish', ''], ['LMSCommit', ''], ['LMSFinish', '']]);
});

test('Without an LMS the player hears SCORMUnavailable', () => {
	const p = page(null);
	vm.runInContext('SCORM12_Open(); SCORM12_Commit("\uFDD0a\uFDD1b")', p.context);
	assert.deepStrictEqual(p.messages, [['SCORM12ComponentWrapper', 'SCORMUnavailable', '']]);

	const refused = page({ ...lms, LMSInitialize: () => 'false' });
	vm.runInContext('SCORM12_Open()', refused.context);
	assert.deepStrictEqual(refused.messages, [['SCORM12ComponentWrapper', 'SCORMUnavailable', '']]);
});

test('Page scripts reach a named object through the player', () => {
	const p = page(null);
	assert.strictEqual(vm.runInContext("CrucibleAPI.sendMessage('Game', 'StartTurn')", p.context), true);
	assert.deepStrictEqual(p.messages, [['Game', 'StartTurn', '']]);
});
