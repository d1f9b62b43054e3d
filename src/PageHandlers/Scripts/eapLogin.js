// Signs in to the employee-assistance portal's login form.
var customEAPPageHandler = customEAPPageHandler || {};

customEAPPageHandler.executeLogin = function (username, password) {
    var form = document.querySelector('form');
    if (!form) { return; }
    var user = form.querySelector('input[type=email], input[type=text]');
    var pass = form.querySelector('input[type=password]');
    if (user) { user.value = username; }
    if (pass) { pass.value = password; }
    var button = form.querySelector('input[type=submit], button[type=submit]');
    if (button) { button.click(); } else { form.submit(); }
};
