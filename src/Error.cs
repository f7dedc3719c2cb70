/*
 * Serializable holder for a single error message string.
 */
using System;

[Serializable]
public class Error
{
    public String message;
}
