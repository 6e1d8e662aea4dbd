/*
 * Holds one account's profile, login state and settings, and owns fourteen related collections
 * reached through virtual navigation properties. IsDeleted and the nullable DeleteDate are plain
 * fields; nothing in this class ties them together or hides rows where IsDeleted is true, so any
 * query that should skip such users has to filter on it itself.
 */
namespace DataManagerAPI.Databases.RetailCamControlPanel {
    using System;
    using System.Collections.Generic;
    
    public partial class Users {
        /// <summary>
        /// Starts each of the fourteen collections as an empty HashSet, so Add works on a fresh
        /// instance and adding the same object twice leaves only one copy.
        /// </summary>
        public Users() {
            this.Companies = new HashSet<Companies>();
            this.CustomReports = new HashSet<CustomReports>();
            this.EslCustomFields = new HashSet<EslCustomFields>();
            this.Esltemplates = new HashSet<Esltemplates>();
            this.Ffbranches = new HashSet<Ffbranches>();
            this.FfpageAccesses = new HashSet<FfpageAccesses>();
            this.FfuserAccesses = new HashSet<FfuserAccesses>();
            this.FolderSubscribers = new HashSet<FolderSubscribers>();
            this.NotificationUserLinks = new HashSet<NotificationUserLinks>();
            this.UserBookmarkedReports = new HashSet<UserBookmarkedReports>();
            this.UserGroupLinks = new HashSet<UserGroupLinks>();
            this.UserGroupsEmails = new HashSet<UserGroupsEmails>();
            this.UserSiteGroupLinks = new HashSet<UserSiteGroupLinks>();
            this.VirtualReceptionRoles = new HashSet<VirtualReceptionRoles>();
        }
    
        public long Id { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Stored as a long rather than a DateTime, so this class fixes neither its unit nor its
        /// epoch.
        /// </summary>
        public long LastLoginTimestamp { get; set; }
        public string CompanyCode { get; set; }
        public string UserRole { get; set; }
        public string Email { get; set; }
        public string Language { get; set; }
        public bool IsDeleted { get; set; }
        public Nullable<System.DateTime> DeleteDate { get; set; }
        public string PasswordHashed { get; set; }
        public string Salt { get; set; }
        public string DefaultPage { get; set; }
        public int UserAccessType { get; set; }
        /// <summary>
        /// LoginTryCount is a plain int; this class sets no upper limit and never resets it.
        /// </summary>
        public int LoginTryCount { get; set; }
        public bool NeedResetPassword { get; set; }
        public bool PendingVerification { get; set; }
        public bool IsSubscribeNewsLetters { get; set; }
        public int PatchToKcstate { get; set; }
        public bool ViewV9layout { get; set; }
    
        /// <summary>
        /// These collection properties are virtual, so a derived type can override them, for
        /// example to load related rows lazily on first access.
        /// </summary>
        public virtual ICollection<Companies> Companies { get; set; }
        public virtual ICollection<CustomReports> CustomReports { get; set; }
        public virtual ICollection<EslCustomFields> EslCustomFields { get; set; }
        public virtual ICollection<Esltemplates> Esltemplates { get; set; }
        public virtual ICollection<Ffbranches> Ffbranches { get; set; }
        public virtual ICollection<FfpageAccesses> FfpageAccesses { get; set; }
        public virtual ICollection<FfuserAccesses> FfuserAccesses { get; set; }
        public virtual ICollection<FolderSubscribers> FolderSubscribers { get; set; }
        public virtual ICollection<NotificationUserLinks> NotificationUserLinks { get; set; }
        public virtual ICollection<UserBookmarkedReports> UserBookmarkedReports { get; set; }
        public virtual ICollection<UserGroupLinks> UserGroupLinks { get; set; }
        public virtual ICollection<UserGroupsEmails> UserGroupsEmails { get; set; }
        public virtual ICollection<UserSiteGroupLinks> UserSiteGroupLinks { get; set; }
        public virtual ICollection<VirtualReceptionRoles> VirtualReceptionRoles { get; set; }
    }
}
