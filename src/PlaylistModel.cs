/*
 * Serializable shapes for a playlist list response: a success flag and message plus wrappers, each
 * holding string ids and timestamps and one nested playlist.
 */
using System;
using System.Collections.Generic;
    [Serializable]
    public class PlaylistResponse
    {
        public bool success;
        public List<PlaylistWrapper> data;
        public string message;
    }
    [Serializable]
    public class PlaylistWrapper
    {
        public int id;
        public string user_id;
        public string playlist_id;
        public string device_id;
        public string created_at;
        public string updated_at;
        public string deleted_at;
        public PlaylistDataClass playlist;
    }
