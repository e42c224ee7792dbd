/*
 * Defines data classes for database rows. Only user holds values: DBWrapper.getUser builds one
 * from the first row of its USERS query, and its DataRow constructor reads ten columns by
 * position.
 */
using System;
using System.Data;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Fields are private and only constructors set them, so outside code can read them only
    /// through ToString.
    /// </summary>
    public class user
    {
        private int U_ID;
        private string userName;
        private string U_Fname;
        private string U_Lname;
        private string PW;
        private string Email;
        private string Roles;
        private int Priority;
        private string Address;
        private string Organization;

        /// <summary>
        /// Leaves every field at its default: zero for the ints, null for the strings.
        /// </summary>
        public user() { }
        public user(int iD, string uN, string fn, string ln, string pwd, string em, string role, int pri, string addr, string org)
        {
            this.U_ID = iD;
            this.userName = uN;
            this.U_Fname = fn;
            this.U_Lname = ln;
            this.PW = pwd;
            this.Email = em;
            this.Roles = role;
            this.Priority = pri;
            this.Address = addr;
            this.Organization = org;
        }

        /// <summary>
        /// Columns are read by index, so the row must hold U_ID, userName, U_Fname, U_Lname, PW,
        /// Email, Roles, Priority, Address and Organization in that order. Each cast needs the
        /// exact type: a DBNull in any column, or a smallint Priority boxed as short, throws
        /// InvalidCastException.
        /// </summary>
        public user(DataRow dR)
        {
            this.U_ID = (int)dR[0];
            this.userName = (string)dR[1];
            this.U_Fname = (string)dR[2];
            this.U_Lname = (string)dR[3];
            this.PW = (string)dR[4];
            this.Email = (string)dR[5];
            this.Roles = (string)dR[6];
            this.Priority = (int)dR[7];
            this.Address = (string)dR[8];
            this.Organization = (string)dR[9];
        }

        /// <summary>
        /// Gives one "Name: value" line per field, each ending in "\n".
        /// </summary>
        public override string ToString()
        {
            // A null field prints as an empty value, for example "Address: \n", since
            // concatenation treats null as empty.
            String st = "";
            st = st + "U_ID: " + this.U_ID + "\n";
            st = st + "userName: " + this.userName + "\n";
            st = st + "U_Fname: " + this.U_Fname + "\n";
            st = st + "U_Lname: " + this.U_Lname + "\n";
            st = st + "PW: " + this.PW + "\n";
            st = st + "Email: " + this.Email + "\n";
            st = st + "Roles: " + this.Roles + "\n";
            st = st + "Priority: " + this.Priority + "\n";
            st = st + "Address: " + this.Address + "\n";
            st = st + "Organization: " + this.Organization + "\n";
            return st;
        }
    }

    public class meeting
    {
        public meeting() { }
        public meeting(DataRow dR)
        {
            
        }
    }

    public class equipment
    {
        public equipment() { }
        public equipment(DataRow dR)
        {
            
        }
    }

    public class room
    {
        public room() { }
        public room(DataRow dR)
        {
            
        }
    }

    public class physicalRoom : room
    {
        public physicalRoom() { }
        public physicalRoom(DataRow dR)
        {
            
        }
    }

    public class distributedRoom : room
    {
        public distributedRoom() { }
        public distributedRoom(DataRow dR)
        {
            
        }
    }
}
