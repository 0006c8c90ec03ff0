/*
 * Defines Vernerundemal records in two shapes: VernerundemalApp nests its points in a list, while
 * the Vernerundemal and VernerundemalPunkter tables store the same fields as flat rows under local
 * auto keys. VernerundemalerCollection pairs a list of these with int ids under ItemsToDelete, and
 * LocalMal pairs an id with an IncrementCounter.
 */
using System.Collections.Generic;
using SQLite;

namespace SysaVia.Model
{
    public class VernerundemalApp
    {
        public int ServerVernerundemalId { get; set; }
        public int ServerCompanyId { get; set; }
        public string Name { get; set; }
        public int IncrementCounter { get; set; }
        public List<VernerundemalPunkterApp> Punkter { get; set; }

    }

    public class VernerundemalPunkterApp
    {

        public int ServerPunktId { get; set; }
        public int ServerVernerundemalId { get; set; }
        public string Name { get; set; }
        public int CategoryMaster { get; set; }
        public int Position { get; set; }

    }


    public class LocalMal
    {
        public int MalId { get; set; }
        public int IncrementCounter { get; set; }
    }

    public class VernerundemalerCollection
    {
        public List<VernerundemalApp> Maler { get; set; }
        public List<int> ItemsToDelete { get; set; }
    }

    [Table("Vernerundemal")]
    public class Vernerundemal
    {
        [AutoIncrement, PrimaryKey]
        public int PK { get; set; }
        public int ServerVernerundemalId { get; set; }
        public int ServerCompanyId { get; set; }
        public string Name { get; set; }
        public int IncrementCounter { get; set; }
    }

    [Table("VernerundemalPunkter")]
    public class VernerundemalPunkter
    {
        /// <summary>
        /// The only field tying a point to its Vernerundemal is ServerVernerundemalId, not the
        /// local PK of that table.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public int PK { get; set; }
        public int ServerPunktId { get; set; }
        public int ServerVernerundemalId { get; set; }
        public string Name { get; set; }
        public int CategoryMaster { get; set; }
        public int Position { get; set; }
    }
}
