/*
 * Serializable record pairing a user id with a single-precision balance.
 */
using System;

[Serializable]
public class Player
{
    public String userId;
    public Single balance;
}
