/*
 * Invite record: strings gid, gType, fname, lname, cid, invitedPic, inviterId, plus pgame and jtp
 * flags.
 */
using System.Security.Cryptography;

public class InviteMsg
{
	public string gid;
	public bool   pgame;
	public string gType;
	public string fname;
	public string lname;
	public string cid;
	public string invitedPic;
	public string inviterId;
    public bool jtp;
}
