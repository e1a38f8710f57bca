/*
 * A registered player stored in MongoDB, holding their city and the games whose tags they found,
 * with an optional finish date and an admin flag that start as null and false.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using SyreVik.Controllers;
using SyreVik.Services;

namespace SyreVik.Models
{
    [Serializable]
    public class Client
    {
        [BsonId]
        [BsonRepresentation( BsonType.ObjectId )]
        public string id { get; set; }
        public Cities city { get; set; }
        public List<Games> games { get; set; }
        public DateTime? gameFinishedDate { get; set; } = null;
        public bool isAdmin { get; set; } = false;
    }
}
