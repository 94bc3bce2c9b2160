/*
 * Carries a username as event data; the constructor sets it, and the property stays publicly
 * writable.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    class LoginEventArgs : EventArgs
    {
        public string Username { get; set; }

        public LoginEventArgs(string username)
        {
            Username = username;
        }
    }
}
