/*
 * Serializable record of a points transfer: users, points, timestamps and status.
 */
using System;

[Serializable]
public class Transfers
{
    public int id;
    public String fromUserId;
    public String toUserId;
    public int points;
    public string transferredAt;
    public string acceptedRejectedAt;
    public string status;
}
