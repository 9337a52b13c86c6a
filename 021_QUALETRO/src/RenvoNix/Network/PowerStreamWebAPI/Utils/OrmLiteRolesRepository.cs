/*
 * Stores role-to-permission mappings in a database table through OrmLite. Every operation opens
 * its own connection, using the named connection when one was given, and disposes it when done.
 * InitSchema creates the table. Add methods insert rows, and permission lookups read the rows for
 * each role back out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ServiceStack;
using ServiceStack.Data;
using ServiceStack.DataAnnotations;
using ServiceStack.OrmLite;

namespace RenvoNix.Network.PowerStreamWebAPI.Utils
{

    public class RolePermissions
    {
        [AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Indexed because permission lookups filter by Role. Several rows may share one role.
        /// </summary>
        [Index]
        public string Role { get; set; }

        public List<string> Permissions { get; set; }
    }
    
    public class OrmLiteRolesRepository : IRolesRepository, IRequiresSchema
        {
            private readonly IDbConnectionFactory dbFactory;
                        
            /// <summary>
            /// A null namedConnection means the factory's default connection is used.
            /// </summary>
            public OrmLiteRolesRepository(IDbConnectionFactory dbFactory, string namedConnection = null)
            {
                this.dbFactory = dbFactory;
                this.NamedConnection = namedConnection;
            }
            
            public string NamedConnection { get; }

            public void InitSchema()
            {
                using var db = OpenDbConnection();
                // Safe to call more than once; the table is created only when it is missing.
                db.CreateTableIfNotExists<RolePermissions>();
            }

            public void AddRolePermissions(params RolePermissions[] entries)
            {
                using var db = OpenDbConnection();
                // Each entry becomes a new row. Existing rows for the same role are kept, not
                // replaced.
                db.InsertAll(entries);
            }

            public void AddRolePermissions(IEnumerable<RolePermissions> entries) => AddRolePermissions(entries.ToArray());
            
            public IEnumerable<string> GetPermissionsForRoles(params string[] roles)
            {
                // This is an iterator, so the connection opens only when enumeration starts and is
                // disposed when it ends.
                using var db = OpenDbConnection();
                
                // Results follow the order of the roles passed in. A role with no rows adds
                // nothing, and a permission held by two roles is yielded twice.
                foreach (var role in roles)
                {
                    foreach (var rp in db.Select<RolePermissions>(p => p.Role == role))
                    {
                        foreach (var perm in rp.Permissions)
                        {
                            yield return perm;
                        }
                    }
                }
            }

            public IEnumerable<string> GetPermissionsForRoles(IEnumerable<string> roles) =>
                GetPermissionsForRoles(roles.ToArray());

            protected IDbConnection OpenDbConnection()
            {
                // Chooses the named or the default connection each time it is called.
                return NamedConnection == null 
                    ? dbFactory.OpenDbConnection() 
                    : dbFactory.OpenDbConnection(NamedConnection);
            }
        }
}
