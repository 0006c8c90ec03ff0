/*
 * Table Users holds user accounts under a local auto id. Each row has server user and company ids,
 * name, username, password and customer number, plus a standard-user flag, four permission flags
 * and a LoggedIn flag.
 */
using SQLite;
namespace SysaVia.Model
{
    [Table("Users")]

    public class Users
    {

        [PrimaryKey, AutoIncrement]

        public int id { get; set; }

        public int ServerUserId { get; set; }

        public int ServerCompanyId { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool StandardUser { get; set; }

        public bool CanRegisterHours { get; set; }

        public bool CanRegisterChecklists { get; set; }

        public bool CanRegisterHSE { get; set; }

        public bool IsCompanyAdmin { get; set; }

        public string CustomerNr { get; set; }
        public bool LoggedIn { get; set; }
    }
}
