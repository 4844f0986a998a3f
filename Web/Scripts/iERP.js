// Keeps only digits (and one decimal point when decimalPlaces > 0) in a text box.
function extractNumber(obj, decimalPlaces, allowNegative) {
    var pattern = decimalPlaces > 0 ? /[^0-9.]/g : /[^0-9]/g;
    if (allowNegative == 'True' && obj.value.charAt(0) == '-') {
        obj.value = '-' + obj.value.substring(1).replace(pattern, '');
    } else {
        obj.value = obj.value.replace(pattern, '');
    }
    return true;
}

// Refuses the quote characters in names.
function RestrictChar() {
    var key = window.event ? window.event.keyCode : 0;
    return key != 39 && key != 34;
}

// Fits the page body to the window after a postback.
function resizeObject() {
    var body = document.getElementById('divMainBody');
    if (body) body.style.minHeight = (document.documentElement.clientHeight - 20) + 'px';
}
