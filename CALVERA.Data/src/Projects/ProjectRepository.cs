/*
 * Persists Project entities to a "Projects" table, with one repository for SQL Server and one for
 * SQL Server Compact, both built on XML-serializing base repositories. A save writes the header
 * fields as separate columns and also stores the whole project, serialized to XML and passed
 * through CompressXml, in the Data column, with the Compressed flag taken from
 * CALVERAConfig.UseDbCompression. Header listing reads those columns back into ProjectHeader
 * objects and resolves the stored owner ids through ProjectService.GetUserEntity. The Compact
 * repository also checks RepositoryFactory.DBVersionString: for "1.0" it saves through the base
 * class, keeps a separately serialized header in a HeaderData column and reads headers from that
 * column. Each database method here opens the connection and closes it in a finally block; save
 * errors are logged and rethrown, while query errors are logged and swallowed, so the caller gets
 * false or an empty list.
 */
using CALVERA.Config;
using CALVERA.Errors;
using CALVERA.Model;
using CALVERA.Model.Helpers;
using CALVERA.Model.Projects;
using CALVERA.Model.Projects.Enums;
using CALVERA.Model.Users;
using CALVERA.Repo.Domain;
using CALVERA.Repo.Repositories;
using DALRAVIK.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Xml;
using CALVERA.Repo;

namespace CALVERA.Data.Projects
{
    /// <summary>
    /// SQL Server variant: every save writes both the header columns and the full serialized
    /// project in one INSERT or UPDATE, so a header listing never needs to deserialize the Data
    /// column.
    /// </summary>
    public class ProjectRepositorySqlServer : SQLServerRepositoryXml<Project>, IProjectRepository
    {
        public override string GetTableName()
        {
            return "Projects";
        }

        /// <summary>
        /// Parses the stored XML text and rebuilds a Project from its "Project" root element,
        /// passing ProjectService.GetUserEntity so that user references inside the XML are resolved
        /// to user objects. Malformed XML makes LoadXml throw, and this method does not catch that.
        /// </summary>
        public override Project BuildEntity(string data)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(data);

            return SerializeHelper.CreateEntityFromXmlDoc<Project>(xmlDoc, "Project", ProjectService.GetUserEntity);
        }

        /// <summary>
        /// Uses the same "Project" root name that BuildEntity expects, so the two methods
        /// round-trip. The result is the raw XML string; compression happens later, in
        /// DBSaveOrUpdateFromDB.
        /// </summary>
        public override string BuildEntityXml(Project project)
        {
            return SerializeHelper.CreateXmlDocFromEntity(project, "Project").OuterXml;
        }

        /// <summary>
        /// Maps null, or any value whose ToString() is empty, to DBNull.Value so the column is
        /// stored as SQL NULL; any other value is returned unchanged. For example "" becomes DBNull
        /// and "abc" stays "abc".
        /// </summary>
        private object StringToDBString(object str)
        {
            if (str == null)
            {
                return DBNull.Value;
            }
            if (!string.IsNullOrEmpty(str.ToString()))
            {
                return str;
            }
            return DBNull.Value;
        }

        /// <summary>
        /// Does nothing when OpenConnection returns false, so a failed connection is not reported
        /// to the caller.
        /// </summary>
        protected override void DBSaveOrUpdateFromDB(Project project)
        {
            if (OpenConnection())
            {
                try
                {
                    SqlCommand cmd = Connection.CreateCommand();
                    // DBEntityExists decides between INSERT and UPDATE. Both statements use the
                    // same parameter names, so the single parameter block below serves either one;
                    // in the UPDATE, @id is used only in the WHERE clause.
                    if (!DBEntityExists(project))
                    {
                        cmd.CommandText = string.Format("INSERT INTO {0} (ID,Name,CreatedBy,CreationDate,Comment,Operator,Conditions,Responsible,Institute,LastSaveDate,LastSaveBy,LastPrintDate,IsSigned,IsLocked,AccessState,ProcessState,PlateDirection,PlateCount,InstrumentType,InstrumentSN,Notes,Owners,Compressed,Data) VALUES (@id",
                            this.GetTableName());
                        cmd.CommandText += ",@name,@createdby,@creationdate,@comment,@operator,@conditions,@responsible,@institute";
                        cmd.CommandText += ",@lastsavedate,@lastsaveby,@lastprintdate,@issigned,@islocked,@accessstate,@processstate";
                        cmd.CommandText += ",@platedirection,@platecount,@instrumentype,@instrumentsn,@notes,@owners";
                        cmd.CommandText += ",@compressed,@data)";
                    }
                    else
                    {
                        cmd.CommandText = string.Format("UPDATE {0} SET ", GetTableName());
                        cmd.CommandText += "Name=@name,CreatedBy=@createdby,CreationDate=@creationdate,Comment=@comment";
                        cmd.CommandText += ",Operator=@operator,Conditions=@conditions,Responsible=@responsible,Institute=@institute";
                        cmd.CommandText += ",LastSaveDate=@lastsavedate,LastSaveBy=@lastsaveby,LastPrintDate=@lastprintdate";
                        cmd.CommandText += ",IsSigned=@issigned,IsLocked=@islocked ,AccessState=@accessstate,ProcessState=@processstate";
                        cmd.CommandText += ",PlateDirection=@platedirection,PlateCount=@platecount,InstrumentType=@instrumentype";
                        cmd.CommandText += ",InstrumentSN=@instrumentsn,Notes=@notes,Owners=@owners";
                        cmd.CommandText += ",Data=@data, Compressed=@compressed"; 
                        cmd.CommandText += " WHERE ID=@id";
                    }
                    // Parameters are bound by name, so the order in which they are added does not
                    // have to follow the column order of the statement text.
                    cmd.Parameters.Add(new SqlParameter("@id", project.UniqueId));
                    cmd.Parameters.Add(new SqlParameter("@name", project.Name));
                    cmd.Parameters.Add(new SqlParameter("@createdby", StringToDBString(project.CreatedBy)));
                    cmd.Parameters.Add(new SqlParameter("@creationdate", project.CreationDate));
                    cmd.Parameters.Add(new SqlParameter("@comment", StringToDBString(project.Comment)));
                    cmd.Parameters.Add(new SqlParameter("@operator", StringToDBString(project.Operator)));
                    cmd.Parameters.Add(new SqlParameter("@conditions", StringToDBString(project.Conditions)));
                    cmd.Parameters.Add(new SqlParameter("@responsible", StringToDBString(project.Responsible)));
                    cmd.Parameters.Add(new SqlParameter("@institute", StringToDBString(project.Institute)));
                    cmd.Parameters.Add(new SqlParameter("@lastsavedate", project.LastSaveDate));
                    cmd.Parameters.Add(new SqlParameter("@lastsaveby", StringToDBString(project.LastSaveBy)));
                    // An unset LastPrintDate is passed explicitly as DBNull.Value so that the
                    // column is written as NULL.
                    if (project.LastPrintDate.HasValue)
                    {
                        cmd.Parameters.Add(new SqlParameter("@lastprintdate", project.LastPrintDate.Value));
                    }
                    else
                    {
                        cmd.Parameters.Add(new SqlParameter("@lastprintdate", DBNull.Value));
                    }
                    cmd.Parameters.Add(new SqlParameter("@issigned", project.IsSigned));
                    cmd.Parameters.Add(new SqlParameter("@islocked", project.IsLocked));
                    // The three enums are stored by name through ToString(); GetAllProjectHeader
                    // turns those names back into values with Enum.Parse, so renaming an enum
                    // member makes older rows fail to parse.
                    cmd.Parameters.Add(new SqlParameter("@accessstate", project.AccessState.ToString()));
                    cmd.Parameters.Add(new SqlParameter("@processstate", project.ProcessState.ToString()));
                    cmd.Parameters.Add(new SqlParameter("@platedirection", project.PlateDirection.ToString()));
                    cmd.Parameters.Add(new SqlParameter("@platecount", project.PlateCount));
                    cmd.Parameters.Add(new SqlParameter("@instrumentype", StringToDBString(project.InstrumentType)));
                    cmd.Parameters.Add(new SqlParameter("@instrumentsn", StringToDBString(project.InstrumentSN)));
                    // A size of -1 declares nvarchar(max), so long notes are not cut to a size
                    // inferred from the value.
                    cmd.Parameters.Add(new SqlParameter("@notes", SqlDbType.NVarChar, -1));
                    cmd.Parameters["@notes"].Value = StringToDBString(project.Notes);
                    // Owners are stored as their UniqueIds joined with ';', for example "u1;u2".
                    // An empty OwnerList gives "", which CreateOwnerList reads back as an empty
                    // list.
                    var owners = string.Join(";", project.OwnerList.Select(o => o.UniqueId));
                    cmd.Parameters.Add(new SqlParameter("@owners", owners));
                    // The Data parameter is also nvarchar(max), because it holds the entire
                    // serialized project.
                    cmd.Parameters.Add(new SqlParameter("@data", SqlDbType.NVarChar, -1));
                    cmd.Parameters.Add(new SqlParameter("@compressed", System.Data.SqlDbType.Bit));
                    // The XML is built from the same project at the moment of the save, so the
                    // header columns and the Data payload describe the same state of the project.
                    cmd.Parameters["@data"].Value = CompressXml( BuildEntityXml(project) );
                    // The Compressed column records the config setting in force at save time,
                    // beside the Data written through CompressXml.
                    cmd.Parameters["@compressed"].Value = CALVERAConfig.UseDbCompression;
                    cmd.ExecuteNonQuery();
                }
                catch (SqlException sqlEx)
                {
                    // Logs the SQL error and rethrows it with `throw;` so the original stack trace
                    // is kept; the finally block still closes the connection.
                    LogFactory.MainLogger.LogError(sqlEx);
                    throw;
                }
                finally
                {
                    CloseConnection();
                }
            }
        }

        /// <summary>
        /// Counts rows whose Name equals projectName. When projectId is given, that project's own
        /// row is left out, so a project keeping its current name is not reported as a duplicate of
        /// itself.
        /// </summary>
        public bool IsProjectNameExists(string projectName, string projectId = null)
        {
            if (OpenConnection())
            {
                try
                {
                    SqlCommand cmd = Connection.CreateCommand();
                    if (projectId != null)
                    {
                        cmd.CommandText = string.Format("SELECT Count(*) FROM {0} WHERE ID!=@id and Name=@name", GetTableName());
                        cmd.Parameters.Add(new SqlParameter("@id", projectId));
                    }
                    else
                    {
                        cmd.CommandText = string.Format("SELECT Count(*) FROM {0} WHERE Name=@name", GetTableName());
                    }
                    // A null name is sent as DBNull.Value, because a parameter whose value is null
                    // is not sent at all.
                    cmd.Parameters.Add(new SqlParameter("@name", (object)projectName ?? DBNull.Value));
                    
                    // Count(*) returns exactly one row, so the loop reads a single value; any
                    // count above 0 means another row already uses the name.
                    SqlDataReader dr = cmd.ExecuteReader();
                    while(dr.Read()) 
                    {
                        if (dr.GetInt32(0) > 0)
                        {
                            // The reader is closed before returning; the finally block then closes
                            // the connection.
                            dr.Close();
                            return true;
                        }
                    }
                    dr.Close();
                    return false;
                }
                catch(SqlException sqlEx)
                {
                    // A SqlException is logged and not rethrown, so execution falls through to the
                    // final `return false` and a failed query looks the same as "name is free".
                    LogFactory.MainLogger.LogError(sqlEx);
                }
                finally
                {
                    CloseConnection();
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a list that starts empty; if the connection cannot be opened or a SqlException
        /// occurs, that empty list is returned. Only the header columns are selected, so the large
        /// Data column is never loaded.
        /// </summary>
        public IList<ProjectHeader> GetAllProjectHeader()
        {
            IList<ProjectHeader> projects = new List<ProjectHeader>();
            if (OpenConnection())
            {
                try
                {
                    SqlCommand cmd = Connection.CreateCommand();
                    cmd.CommandText = string.Format("SELECT ID,Name,CreatedBy,CreationDate,Comment,Operator,Conditions,Responsible,Institute,LastSaveDate,LastSaveBy,LastPrintDate,IsSigned,IsLocked,AccessState,ProcessState,PlateDirection,PlateCount,InstrumentType,InstrumentSN,Notes,Owners FROM {0}", GetTableName());
                    var adapter = new SqlDataAdapter(cmd);
                    var dt = new DataTable();
                    // Fill runs the query and loads all rows into memory, which means every header
                    // row in the table is materialized at once.
                    adapter.Fill(dt);
                    // Only SqlException is caught, so an InvalidCastException, FormatException or
                    // ArgumentException thrown by Convert or Enum.Parse while mapping a row
                    // reaches the caller, after the finally block has closed the connection.
                    projects = dt.AsEnumerable().Select(r =>
                    {
                        var header = new ProjectHeader();
                        header.UniqueId = r["ID"].ToString();
                        header.Name = r["Name"].ToString();
                        // DBNull.ToString() returns an empty string, so text columns saved as NULL
                        // through StringToDBString come back as "" rather than null.
                        header.CreatedBy = r["CreatedBy"].ToString();
                        header.CreationDate = Convert.ToDateTime(r["CreationDate"]);
                        header.Comment = r["Comment"].ToString();
                        header.Operator = r["Operator"].ToString();
                        header.Conditions = r["Conditions"].ToString();
                        header.Responsible = r["Responsible"].ToString();
                        header.Institute = r["Institute"].ToString();
                        header.LastSaveDate = Convert.ToDateTime(r["LastSaveDate"]);
                        header.LastSaveBy = r["LastSaveBy"].ToString();
                        header.IsSigned = Convert.ToBoolean(r["IsSigned"]);
                        header.IsLocked = Convert.ToBoolean(r["IsLocked"]);
                        header.AccessState = (EAccessState)Enum.Parse(typeof(EAccessState), r["AccessState"].ToString());
                        header.ProcessState = (EProcessState)Enum.Parse(typeof(EProcessState), r["ProcessState"].ToString());
                        header.PlateDirection = (EPlateDirection)Enum.Parse(typeof(EPlateDirection), r["PlateDirection"].ToString());
                        header.PlateCount = Convert.ToInt32(r["PlateCount"]);
                        header.InstrumentType = r["InstrumentType"].ToString();
                        header.InstrumentSN = r["InstrumentSN"].ToString();
                        header.Notes = r["Notes"].ToString();
                        // The ';'-separated id string written on save is turned back into User
                        // objects here.
                        header.Owners = CreateOwnerList(r["Owners"].ToString());
                        return header;
                    }).ToList<ProjectHeader>();
                }
                catch (SqlException sqlEx)
                {
                    LogFactory.MainLogger.LogError(sqlEx);
                }
                finally
                {
                    CloseConnection();
                }
            }
            return projects;
        }

        /// <summary>
        /// Splits the stored id string on ';' and resolves each id through
        /// ProjectService.GetUserEntity with an empty first argument, casting the result to User.
        /// For example "a;b" yields two entries; null or "" yields an empty list.
        /// </summary>
        private List<User> CreateOwnerList(string userIdList)
        {
            var owners = new List<User>();
            if (!string.IsNullOrEmpty(userIdList))
            {
                var ids = userIdList.Split(";".ToCharArray());
                foreach (var id in ids)
                {
                    owners.Add((User)ProjectService.GetUserEntity("", id));
                }
            }
            return owners;
        }
    }

    /// <summary>
    /// SQL Server Compact variant. Its save and header listing branch on
    /// RepositoryFactory.DBVersionString: "1.0" uses base persistence plus a serialized header in
    /// HeaderData, and any other version uses header columns as the SQL Server repository does.
    /// </summary>
    public class ProjectRepositorySqlCe : SQLCERepositoryXml<Project>, IProjectRepository
    {
        public override string GetTableName()
        {
            return "Projects";
        }

        /// <summary>
        /// Same parsing as the SQL Server repository: the stored XML is loaded and a Project is
        /// rebuilt from the "Project" root, with user references resolved through
        /// ProjectService.GetUserEntity.
        /// </summary>
        public override Project BuildEntity(string data)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(data);

            return SerializeHelper.CreateEntityFromXmlDoc<Project>(xmlDoc, "Project", ProjectService.GetUserEntity);
        }

        public override string BuildEntityXml(Project project)
        {
            return SerializeHelper.CreateXmlDocFromEntity(project, "Project").OuterXml;
        }

        /// <summary>
        /// Serializes a header under a "Header" root. It is used only on the "1.0" save path to
        /// fill the HeaderData column.
        /// </summary>
        public string BuildProjectHeaderXml(ProjectHeader header)
        {
            return SerializeHelper.CreateXmlDocFromEntity(header, "Header").OuterXml;
        }
        /// <summary>
        /// The counterpart of BuildProjectHeaderXml: it expects a "Header" root and resolves users
        /// through ProjectService.GetUserEntity. The "1.0" read path calls it on each HeaderData
        /// value.
        /// </summary>
        public ProjectHeader BuildProjectHeader(string data)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(data);

            return SerializeHelper.CreateEntityFromXmlDoc<ProjectHeader>(xmlDoc, "Header", ProjectService.GetUserEntity);
        }


        /// <summary>
        /// Same mapping as in the SQL Server repository: null, or a value whose text is empty,
        /// becomes DBNull.Value, and any other value passes through unchanged.
        /// </summary>
        private object StringToDBString(object str)
        {
            if (str == null)
            {
                return DBNull.Value;
            }
            if (!string.IsNullOrEmpty(str.ToString()))
            {
                return str;
            }
            return DBNull.Value;
        }

        protected override void DBSaveOrUpdateFromDB(Project project)
        {
            // An exact string comparison: only the value "1.0" selects the format with a
            // HeaderData column, and every other version string takes the column-based branch
            // below.
            if(RepositoryFactory.DBVersionString == "1.0")
            {
                //save the project and header separately for old format
                base.DBSaveOrUpdateFromDB(project);
                //create only the header
                var header = ProjectHeader.Create(project);
                // The header is written in a second connection round after the base save. An
                // UPDATE matches only an existing row, so this step depends on the base save
                // having already written the row with this ID.
                if (OpenConnection())
                {
                    try
                    {
                        SqlCeCommand cmd = Connection.CreateCommand();
                        // The statement uses positional (?) placeholders, so the parameters must
                        // be added in the same order as they appear: data first, then id.
                        cmd.CommandText = string.Format("UPDATE {0} SET HeaderData=(?) WHERE ID=(?)",
                            this.GetTableName());
                        cmd.Parameters.Add(new SqlCeParameter("data", SqlDbType.NText));
                        cmd.Parameters.Add(new SqlCeParameter("id", project.UniqueId));
                        // The statement is prepared before the data value is assigned; the NText
                        // type declared above fixes the parameter type for the prepared command.
                        cmd.Prepare();

                        // The header XML passes through CompressXml just as the Data payload does.
                        // The "1.0" read path uses the row's Compressed column to decide whether
                        // to call DecompressXml on this value.
                        cmd.Parameters["data"].Value = CompressXml(this.BuildProjectHeaderXml(header));
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlCeException sqlEx)
                    {
                        // A save failure is logged and rethrown, as on the SQL Server side; the
                        // connection is closed in finally.
                        LogFactory.MainLogger.LogError(sqlEx);
                        throw;
                    }
                    finally
                    {
                        CloseConnection();
                    }
                }
            }
            else
            {
                if (OpenConnection())
                {
                    try
                    {
                        SqlCeCommand cmd = Connection.CreateCommand();
                        if (!DBEntityExists(project))
                        {
                            // This branch matches the SQL Server save column for column, but uses
                            // SqlCe types and an adjusted instrument type.
                            cmd.CommandText = string.Format("INSERT INTO {0} (ID,Name,CreatedBy,CreationDate,Comment,Operator,Conditions,Responsible,Institute,LastSaveDate,LastSaveBy,LastPrintDate,IsSigned,IsLocked,AccessState,ProcessState,PlateDirection,PlateCount,InstrumentType,InstrumentSN,Notes,Owners,Compressed,Data) VALUES (@id",
                            this.GetTableName());
                            cmd.CommandText += ",@name,@createdby,@creationdate,@comment,@operator,@conditions,@responsible,@institute";
                            cmd.CommandText += ",@lastsavedate,@lastsaveby,@lastprintdate,@issigned,@islocked,@accessstate,@processstate";
                            cmd.CommandText += ",@platedirection,@platecount,@instrumentype,@instrumentsn,@notes,@owners";
                            cmd.CommandText += ",@compressed,@data)";
                        }
                        else
                        {
                            cmd.CommandText = string.Format("UPDATE {0} SET ", GetTableName());
                            cmd.CommandText += "Name=@name,CreatedBy=@createdby,CreationDate=@creationdate,Comment=@comment";
                            cmd.CommandText += ",Operator=@operator,Conditions=@conditions,Responsible=@responsible,Institute=@institute";
                            cmd.CommandText += ",LastSaveDate=@lastsavedate,LastSaveBy=@lastsaveby,LastPrintDate=@lastprintdate";
                            cmd.CommandText += ",IsSigned=@issigned,IsLocked=@islocked ,AccessState=@accessstate,ProcessState=@processstate";
                            cmd.CommandText += ",PlateDirection=@platedirection,PlateCount=@platecount,InstrumentType=@instrumentype";
                            cmd.CommandText += ",InstrumentSN=@instrumentsn,Notes=@notes,Owners=@owners";
                            cmd.CommandText += ",Data=@data, Compressed=@compressed";
                            cmd.CommandText += " WHERE ID=@id";
                        }
                        cmd.Parameters.Add(new SqlCeParameter("@id", project.UniqueId));
                        cmd.Parameters.Add(new SqlCeParameter("@name", project.Name));
                        cmd.Parameters.Add(new SqlCeParameter("@createdby", StringToDBString(project.CreatedBy)));
                        cmd.Parameters.Add(new SqlCeParameter("@creationdate", project.CreationDate));
                        cmd.Parameters.Add(new SqlCeParameter("@comment", StringToDBString(project.Comment)));
                        cmd.Parameters.Add(new SqlCeParameter("@operator", StringToDBString(project.Operator)));
                        cmd.Parameters.Add(new SqlCeParameter("@conditions", StringToDBString(project.Conditions)));
                        cmd.Parameters.Add(new SqlCeParameter("@responsible", StringToDBString(project.Responsible)));
                        cmd.Parameters.Add(new SqlCeParameter("@institute", StringToDBString(project.Institute)));
                        cmd.Parameters.Add(new SqlCeParameter("@lastsavedate", project.LastSaveDate));
                        cmd.Parameters.Add(new SqlCeParameter("@lastsaveby", StringToDBString(project.LastSaveBy)));
                        if (project.LastPrintDate.HasValue)
                        {
                            cmd.Parameters.Add(new SqlCeParameter("@lastprintdate", project.LastPrintDate.Value));
                        }
                        else
                        {
                            cmd.Parameters.Add(new SqlCeParameter("@lastprintdate", DBNull.Value));
                        }
                        cmd.Parameters.Add(new SqlCeParameter("@issigned", project.IsSigned));
                        cmd.Parameters.Add(new SqlCeParameter("@islocked", project.IsLocked));
                        cmd.Parameters.Add(new SqlCeParameter("@accessstate", project.AccessState.ToString()));
                        cmd.Parameters.Add(new SqlCeParameter("@processstate", project.ProcessState.ToString()));
                        cmd.Parameters.Add(new SqlCeParameter("@platedirection", project.PlateDirection.ToString()));
                        cmd.Parameters.Add(new SqlCeParameter("@platecount", project.PlateCount));
                        // The instrument type is normalized before it is stored: null, empty or
                        // whitespace-only becomes "UNKNOWN", and anything longer than 50
                        // characters is cut to its first 50. For example, a 60-character type
                        // keeps characters 0 to 49. Because "UNKNOWN" is only 7 characters long,
                        // Substring is reached only for a real type.
                        string iType = string.Empty;
                        iType = string.IsNullOrWhiteSpace(project.InstrumentType) ? "UNKNOWN" : project.InstrumentType;
                        iType = iType.Length > 50 ? project.InstrumentType.Substring(0, 50) : iType;
                        cmd.Parameters.Add(new SqlCeParameter("@instrumentype", StringToDBString(iType)));
                        cmd.Parameters.Add(new SqlCeParameter("@instrumentsn", StringToDBString(project.InstrumentSN)));
                        // NText is used for the notes and data parameters, so long values are not
                        // held to a fixed nvarchar length.
                        cmd.Parameters.Add(new SqlCeParameter("@notes", SqlDbType.NText));
                        cmd.Parameters["@notes"].Value = StringToDBString(project.Notes);
                        var owners = String.Join(";", project.OwnerList.Select(o => o.UniqueId));
                        cmd.Parameters.Add(new SqlCeParameter("@owners", owners));
                        cmd.Parameters.Add(new SqlCeParameter("@data", SqlDbType.NText));
                        cmd.Parameters.Add(new SqlCeParameter("@compressed", System.Data.SqlDbType.Bit));
                        cmd.Parameters["@data"].Value = CompressXml(BuildEntityXml(project));
                        // As on SQL Server, the Compressed flag records the config setting in
                        // force at save time, beside the Data written through CompressXml.
                        cmd.Parameters["@compressed"].Value = CALVERAConfig.UseDbCompression;
                        cmd.ExecuteNonQuery();
                    }
                    catch (SqlCeException sqlEx)
                    {
                        LogFactory.MainLogger.LogError(sqlEx);
                        // Rethrows after logging, so save failures reach the caller on both
                        // version paths.
                        throw;
                    }
                    finally
                    {
                        CloseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Same logic as the SQL Server version: when projectId is given, that project's own row is
        /// excluded from the count, and any count above 0 means the name is taken. A SqlCeException
        /// is logged and turned into false.
        /// </summary>
        public bool IsProjectNameExists(string projectName, string projectId = null)
        {
            if (OpenConnection())
            {
                try
                {
                    SqlCeCommand cmd = Connection.CreateCommand();
                    if (projectId != null)
                    {
                        cmd.CommandText = string.Format("SELECT Count(*) FROM {0} WHERE ID!=@id and Name=@name", GetTableName());
                        cmd.Parameters.Add(new SqlCeParameter("@id", projectId));
                    }
                    else
                    {
                        cmd.CommandText = string.Format("SELECT Count(*) FROM {0} WHERE Name=@name", GetTableName());
                    }
                    // Null is sent as DBNull.Value, because a parameter whose value is null would
                    // not be sent at all.
                    cmd.Parameters.Add(new SqlCeParameter("@name", (object)projectName ?? DBNull.Value));
                    SqlCeDataReader dr = cmd.ExecuteReader();
                    while(dr.Read())
                    {
                        if(dr.GetInt32(0) > 0)
                        {
                            dr.Close();
                            return true;
                        }
                    }
                    dr.Close();
                    return false;
                }
                catch (SqlCeException sqlEx)
                {
                    LogFactory.MainLogger.LogError(sqlEx);
                }
                finally
                {
                    CloseConnection();
                }
            }
            return false;
        }

        public IList<ProjectHeader> GetAllProjectHeader()
        {
            IList<ProjectHeader> projects = new List<ProjectHeader>();

            // The read path follows the same version switch as the save path. A database labelled
            // "1.0" is read from HeaderData and never from the header columns.
            if (RepositoryFactory.DBVersionString == "1.0")
            {
                // Load only the stored headers in old format
                if (OpenConnection())
                {
                    try
                    {
                        SqlCeCommand cmd = Connection.CreateCommand();
                        // Each row yields its stored header XML and the Compressed flag that tells
                        // whether that XML must be decompressed first.
                        cmd.CommandText = string.Format("SELECT HeaderData, Compressed FROM {0}", GetTableName());
                        var dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            string xmlData;
                            // GetBoolean and GetString throw on a NULL value, so this loop expects
                            // every row to have HeaderData and Compressed filled, as the "1.0"
                            // save path does.
                            if (dr.GetBoolean(1) == true)
                            {
                                xmlData = DecompressXml(dr.GetString(0));
                            }
                            else
                            {
                                xmlData = dr.GetString(0);
                            }
                            // Headers are deserialized from XML here, so their owner list comes
                            // from the serialized header rather than from CreateOwnerList.
                            ProjectHeader project = BuildProjectHeader(xmlData);
                            projects.Add(project);

                        }
                        dr.Close();
                    }
                    catch (SqlCeException sqlEx)
                    {
                        // Only SqlCeException is caught. XML or deserialization errors from
                        // BuildProjectHeader reach the caller, and the finally block still closes
                        // the connection.
                        LogFactory.MainLogger.LogError(sqlEx);
                    }
                    finally
                    {
                        CloseConnection();
                    }
                }
            }
            else
            {
                //Load header columns in new format
                if (OpenConnection())
                {
                    try
                    {

                        SqlCeCommand cmd = Connection.CreateCommand();
                        // Same column set and row mapping as the SQL Server repository; the Data
                        // column is not read.
                        cmd.CommandText = string.Format("SELECT ID,Name,CreatedBy,CreationDate,Comment,Operator,Conditions,Responsible,Institute,LastSaveDate,LastSaveBy,LastPrintDate,IsSigned,IsLocked,AccessState,ProcessState,PlateDirection,PlateCount,InstrumentType,InstrumentSN,Notes,Owners FROM {0}", GetTableName());
                        var adapter = new SqlCeDataAdapter(cmd);
                        var dt = new DataTable();
                        adapter.Fill(dt);
                        // The list is replaced only once every row has been mapped, so a mapping
                        // exception leaves no partial result; the exception itself is not caught,
                        // because only SqlCeException is.
                        projects = dt.AsEnumerable().Select(r =>
                        {
                            var header = new ProjectHeader();
                            header.UniqueId = r["ID"].ToString();
                            header.Name = r["Name"].ToString();
                            // DBNull.ToString() returns "", so text columns stored as NULL come
                            // back as empty strings.
                            header.CreatedBy = r["CreatedBy"].ToString();
                            header.CreationDate = Convert.ToDateTime(r["CreationDate"]);
                            header.Comment = r["Comment"].ToString();
                            header.Operator = r["Operator"].ToString();
                            header.Conditions = r["Conditions"].ToString();
                            header.Responsible = r["Responsible"].ToString();
                            header.Institute = r["Institute"].ToString();
                            header.LastSaveDate = Convert.ToDateTime(r["LastSaveDate"]);
                            header.LastSaveBy = r["LastSaveBy"].ToString();
                            header.IsSigned = Convert.ToBoolean(r["IsSigned"]);
                            header.IsLocked = Convert.ToBoolean(r["IsLocked"]);
                            // Enum.Parse reverses the ToString() used on save, and it throws if
                            // the stored name no longer matches a member of the enum.
                            header.AccessState = (EAccessState)Enum.Parse(typeof(EAccessState), r["AccessState"].ToString());
                            header.ProcessState = (EProcessState)Enum.Parse(typeof(EProcessState), r["ProcessState"].ToString());
                            header.PlateDirection = (EPlateDirection)Enum.Parse(typeof(EPlateDirection), r["PlateDirection"].ToString());
                            header.PlateCount = Convert.ToInt32(r["PlateCount"]);
                            header.InstrumentType = r["InstrumentType"].ToString();
                            header.InstrumentSN = r["InstrumentSN"].ToString();
                            header.Notes = r["Notes"].ToString();
                            // The ';'-separated owner ids written on save are turned back into
                            // User objects through CreateOwnerList.
                            header.Owners = CreateOwnerList(r["Owners"].ToString());
                            return header;
                        }).ToList<ProjectHeader>();
                    }
                    catch (SqlCeException sqlEx)
                    {
                        LogFactory.MainLogger.LogError(sqlEx);
                    }
                    finally
                    {
                        CloseConnection();
                    }
                }
            }
            return projects;
        }

        /// <summary>
        /// Same as in the SQL Server repository: each ';'-separated id is resolved through
        /// ProjectService.GetUserEntity with an empty first argument, and null or "" gives an empty
        /// list.
        /// </summary>
        private List<User> CreateOwnerList(string userIdList)
        {
            var owners = new List<User>();
            if (!string.IsNullOrEmpty(userIdList))
            {
                var ids = userIdList.Split(";".ToCharArray());
                foreach (var id in ids)
                {
                    owners.Add((User)ProjectService.GetUserEntity("", id));
                }
            }
            return owners;
        }

    }

}
