/*
 * One friend entry; FBInviter fills only ID and Name from the invitable-friends reply.
 */
using UnityEngine;

public class FBFriend
{
	public string ID;
	public string Name;
	public long Score;

  private Texture2D m_picture;

  // PICTURE CALLBACK
  public void PictureCallback( FBResult result ) {
    m_picture = result.Texture;
  }
}
