/*
 * One city's record: its enum value, display name and two distinct four-digit codes, key for
 * clients and adminKey for admins.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using SyreVik.Services;

namespace SyreVik.Models
{
    [Serializable]    
    public class CityUniqueCode
    {
        [BsonId]
        [BsonRepresentation( BsonType.ObjectId )]
        public string id { get; set; }
        public Cities cityEnum { get; set; }
        public string city { get; set; }
        public int key { get; set; }
        public int adminKey { get; set; }
    }
}
