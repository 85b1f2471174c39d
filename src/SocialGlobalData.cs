/*
 * Static state shared across the game: the local player, social users by id, users per level id,
 * and cached textures. GetSocialUser returns null for an unknown id rather than throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialGlobalData {

    static public SocialUser Player;
    static public Dictionary<string, SocialUser> SocialUsers = new Dictionary<string, SocialUser>();
    static public Dictionary<int, List<SocialUser>> UsersLevelsMap = new Dictionary<int, List<SocialUser>>();
    static public Dictionary<string, Texture> CachedImages = new Dictionary<string, Texture>();

    static public SocialUser GetSocialUser(string fbId)
    {
        if (SocialUsers.ContainsKey(fbId))
            return SocialUsers[fbId];
        
        return null;
    }
}
