// Fills Microsoft sign-in pages. Each function takes the settings the page handler passes.
var customPageHandler = customPageHandler || {};

customPageHandler.field = function (name) {
    return document.getElementsByName(name)[0] || document.getElementById(name);
};

customPageHandler.setValue = function (field, value) {
    field.value = value;
    field.dispatchEvent(new Event('input', { bubbles: true }));
    field.dispatchEvent(new Event('change', { bubbles: true }));
};

customPageHandler.submit = function (field, onSubmit) {
    if (onSubmit) { onSubmit(); return; }
    var form = field.form;
    var button = form && form.querySelector('input[type=submit], button[type=submit]');
    if (button) { button.click(); } else if (form) { form.submit(); }
};

// settings: usernameField, usernameValue, passwordField, passwordValue, onSubmit
customPageHandler.executeLogin = function (settings) {
    var username = customPageHandler.field(settings.usernameField);
    var password = customPageHandler.field(settings.passwordField);
    if (username) { customPageHandler.setValue(username, settings.usernameValue); }
    if (password) {
        customPageHandler.setValue(password, settings.passwordValue);
        customPageHandler.submit(password, settings.onSubmit);
    } else if (username) {
        customPageHandler.submit(username, settings.onSubmit);
    }
};

// settings: checkboxField, checkboxValue
customPageHandler.executeStaySignedIn = function (settings) {
    var checkbox = customPageHandler.field(settings.checkboxField);
    if (!checkbox) { return; }
    checkbox.checked = settings.checkboxValue;
    customPageHandler.submit(checkbox, null);
};

// settings: usernameValue
customPageHandler.executePickAnAccount = function (settings) {
    var tiles = document.querySelectorAll('[data-test-id]');
    for (var i = 0; i < tiles.length; i++) {
        if (tiles[i].getAttribute('data-test-id').toLowerCase() === settings.usernameValue.toLowerCase()) {
            tiles[i].click();
            return;
        }
    }
};
