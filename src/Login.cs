/*
 * Serializable shape of a login reply: error flag, message and token.
 */
using System;

[Serializable]
public class Login
{
    public bool error;
    public string message;
    public string token;
}
