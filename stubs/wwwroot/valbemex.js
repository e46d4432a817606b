// Part of the stand-in for the maker's valbemexBlazor.Controls: the browser functions the pages
// and controls call.
window.setFocus = id => document.getElementById(id)?.focus();
window.getBrowserDimension = () => [window.innerHeight, window.innerWidth];
// A workbook made on the server (base64) is handed to the user as a download.
window.excelForPrint = (fileName, base64) => {
    const link = document.createElement('a');
    link.href = 'data:application/vnd.openxmlformats-officedocument.spreadsheetml.sheet;base64,' + base64;
    link.download = fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
};
