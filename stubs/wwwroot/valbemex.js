// Part of the stand-in for the maker's valbemexBlazor.Controls: the browser functions the pages
// and controls call.
window.setFocus = id => document.getElementById(id)?.focus();
window.getBrowserDimension = () => [window.innerHeight, window.innerWidth];
