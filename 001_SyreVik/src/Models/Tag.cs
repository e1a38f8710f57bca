/*
 * A tag to be found in one city's game, with its text. Its ObjectId is assigned by the server when
 * the tag is posted.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using SyreVik.Controllers;
using SyreVik.Services;

namespace SyreVik.Models
{
    [Serializable]
    public class Tag
    {
        [BsonId]
        [BsonRepresentation( BsonType.ObjectId )]
        public string id { get; set; }
        public Games game { get; set; }
        public string description { get; set; }
        public Cities city { get; set; }
    }
}
