// Fills the old password on the change-password page and leaves the new one to the user.
var customPageHandler = customPageHandler || {};

// settings: oldPasswordField, passwordValue, newPasswordField, onSubmit
customPageHandler.executeEnterOldPassword = function (settings) {
    var oldPassword = document.getElementsByName(settings.oldPasswordField)[0] || document.getElementById(settings.oldPasswordField);
    if (oldPassword) {
        oldPassword.value = settings.passwordValue;
        oldPassword.dispatchEvent(new Event('change', { bubbles: true }));
    }
    var newPassword = document.getElementById(settings.newPasswordField) || document.getElementsByName(settings.newPasswordField)[0];
    if (newPassword) { newPassword.focus(); }
    if (settings.onSubmit) { settings.onSubmit(); }
};
