// The pages' shared script. Native(name, data), the bridge to native code, is given to each page by
// its web view; native code calls the functions below.
var TPMApp = {
	storage: {},

	detectPlatform: function (p) {
		document.documentElement.className = p;
	},

	// Restores what the page stored; TPMApp.store saves later changes.
	hybridWebViewLoaded: function (stored) {
		TPMApp.storage = stored ? JSON.parse(stored) : {};
		if (TPMApp.onRestore) TPMApp.onRestore(TPMApp.storage);
	},

	store: function (key, value) {
		TPMApp.storage[key] = value;
		Native("jStorageSet", JSON.stringify(TPMApp.storage));
	},

	// Local pages have no session of their own to log in.
	doMobileSessionLogin: function () {
	},

	// The Back key: back within the products view's pages, else back to the native screen.
	droidGoBack: function () {
		if (history.length > 1) history.back();
		else Native("GoBack");
	},

	resizeWindow: function (size) {
		document.body.style.width = size[0] + "px";
		document.body.style.height = size[1] + "px";
	},

	togglePushNotification: function (yn) {
		document.getElementById("push").checked = yn == "Y";
	},

	// position is "latitude|longitude"; the nearest place comes first.
	iOSShowPlaces: function (position) {
		var here = position.split("|"), list = document.getElementById("places");
		function distance(place) {
			var dLat = place.dataset.lat - here[0], dLng = place.dataset.lng - here[1];
			return dLat * dLat + dLng * dLng;
		}
		[].slice.call(list.children).sort(function (a, b) { return distance(a) - distance(b); })
			.forEach(function (place) { list.appendChild(place); });
	}
};
