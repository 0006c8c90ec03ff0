/*
 * Models Vernerunde records as Vernerunde rows, each with VernerundePunkter items in separate
 * rows, and ServerVernerunde rows keyed by server id. UploadVernerunde copies a round's fields
 * with its items nested as a list, and VernerundeCombined flattens a round into one summary line
 * with a lock flag.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SysaVia.Model
{
    [Table("Vernerunde")]
    public class Vernerunde
    {
        [AutoIncrement, PrimaryKey]
        // Genererad primärnyckel i enhetens databas / "client database'
        public int VernerundeId { get; set; }

        public int ServerCompanyId { get; set; }

        // "Client database project id"
        public int LocalProjectId { get; set; }

        // "Client database user id"
        public int ServerUserId { get; set; }

        public string Title { get; set; }

        public string Number { get; set; }

        public string Area { get; set; }

        public string MeetingLeader { get; set; }

        public string Participants { get; set; }

        public string Absents { get; set; }

        public string ResponsibleForControl { get; set; }

        public DateTime Created { get; set; }

        public DateTime Edited { get; set; }

        public bool HasAvvik { get; set; }

        public bool IsInSync { get; set; }
    }

    [Table("VernerundePunkter")]
    public class VernerundePunkter
    {
        [AutoIncrement, PrimaryKey]
        // Genererad primärnyckel i enhetens databas / "client database'
        public int VernerundePunktId { get; set; }

        /// <summary>
        /// This holds a Vernerunde key by matching name only; no foreign key is declared, so
        /// deleting a round does not remove its points.
        /// </summary>
        public int VernerundeId { get; set; }

        public string Title { get; set; }

        public int CategoryMaster { get; set; }

        public int Position { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Ok, NonConf and NotRelevant are separate bools, so the table allows several of them, or
        /// none, to be true at once.
        /// </summary>
        public bool Ok { get; set; }

        public bool NonConf { get; set; }

        public bool NotRelevant { get; set; }
    }

    [Table("ServerVernerunde")]
    // S = Server, C = Company, U = User.
    public class ServerVernerunde
    {
        /// <summary>
        /// This key is not auto-incremented, so it must be set before insert, and inserting an id
        /// that already exists raises a SQLite constraint error.
        /// </summary>
        [PrimaryKey]
        public int ServerVernerundeId { get; set; }

        public int ServerCompanyId { get; set; }

        public int ServerUserId { get; set; }

        public string ProjectName { get; set; }

        public DateTime Date { get; set; }

        public string Number { get; set; }

        public bool HasAvvik { get; set; }

    }


    /// <summary>
    /// This class has no Table attribute; its key field is renamed LocalVernerundeId, and Punkter
    /// nests the items that Vernerunde keeps in a separate table.
    /// </summary>
    public class UploadVernerunde
    {
        // Genererad primärnyckel i enhetens databas.
        public int LocalVernerundeId { get; set; }
        public int ServerCompanyId { get; set; }
        // "Client database project id".
        public int LocalProjectId { get; set; }
        // Client database user id.
        public int ServerUserId { get; set; }
        public string Title { get; set; }
        public string Number { get; set; }
        public string Area { get; set; }
        public string MeetingLeader { get; set; }
        public string Participants { get; set; }
        public string Absents { get; set; }
        public string ResponsibleForControl { get; set; }
        public DateTime Created { get; set; }
        public DateTime Edited { get; set; }
        public bool HasAvvik { get; set; }
        public List<UploadVernerundePunkter> Punkter { get; set; }
    }

    /// <summary>
    /// It has the same item fields as VernerundePunkter but neither of its ids, because nesting
    /// under UploadVernerunde supplies the link.
    /// </summary>
    public class UploadVernerundePunkter
    {
        public int CategoryMaster { get; set; }
        public int Position { get; set; }
        public string Title { get; set; }
        public string Comment { get; set; }
        public bool Ok { get; set; }
        public bool NonConf { get; set; }
        public bool NotRelevant { get; set; }
    }

    /// <summary>
    /// This class has no Table attribute; Id is a plain int, and IsLocked has no counterpart in
    /// Vernerunde.
    /// </summary>
    public class VernerundeCombined
    {
        public int Id { get; set; }
        public string ProjectName { get; set; }
        public DateTime Date { get; set; }
        public string Number { get; set; }
        public bool HasAvvik { get; set; }
        public bool IsLocked { get; set; }
    }

    public class AvvikFromSafetyInspection
    {
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string Info { get; set; }

    }
}
