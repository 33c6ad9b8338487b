/*
 * Sets up the user-permission tables the first time D_Common is constructed, and afterwards
 * supplies the default permission group. On that first run the constructor creates the user,
 * group, group-authority and user-group mapping tables if they are missing. It records which
 * built-in groups already existed, seeds those groups with their users and mappings, and adds a
 * default group when none is marked IsDefault. It then grants menu rights only to the groups that
 * were absent before this run. It also fills the shared Mtd.dtMenu, Mtd.dtAuthority and
 * Mtd.dtMenuAuth tables, either from XML files (writing generated defaults when a file is missing)
 * or from database tables, depending on Mtd.UseXml. Later instances skip all of this and only fill
 * a blank Mtd.UserGroupNo; helper methods convert DataTables to and from flat XML files of Row
 * elements and build a multilingual word bank from the menu table.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml;
using UserAuthority.dbHelper;
using System.IO;
using System.Collections;
using Microsoft.VisualBasic;
using UserAuthority.Common;

namespace UserAuthority.DAL
{
    /// <summary>
    /// 公共方法的数据层
    /// </summary>
    public class D_Common
    {
        /// <summary>
        /// 公共方法的数据访问层构造方法
        /// </summary>
        public D_Common()
        {
            // Mtd.IsAppStarted is read on every construction. Once it is true, table creation,
            // seeding and menu loading are all skipped, and the constructor only makes sure a
            // group number is set.
            if (Mtd.IsAppStarted)
            {
                //已有用户登录，则获取用户的默认权限组
                if (string.IsNullOrWhiteSpace(Mtd.UserGroupNo))
                {
                    // A blank or whitespace-only group number is replaced by the group with
                    // IsDefault=1. If no such row exists, GetDefaultGroup returns an empty string,
                    // so UserGroupNo stays blank and the next construction queries again.
                    Mtd.UserGroupNo = GetDefaultGroup();
                }
            }
            else
            {
                // The flag is set before any setup work. If a later step throws, later
                // constructions in the same process take the first branch and do not repeat the
                // setup.
                Mtd.IsAppStarted = true;

                // sqlList collects whole script strings. Each ExecuteSqlTran_1 call below receives
                // everything added so far, because the list is cleared only once, just before the
                // permission grants are queued.
                ArrayList sqlList = new ArrayList();
                // One StringBuilder is reused for every script, so whatever it still holds is sent
                // along with the next text appended to it. The Clear calls mark where one script
                // ends and the next begins.
                StringBuilder sb = new StringBuilder();

                //创建用户表
                sb.AppendLine(@"
if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_User')) < 1
begin
	CREATE TABLE [dbo].[t_SYS_User](
		[id] [int] IDENTITY(1,1) NOT NULL,
		[UserNo] [nvarchar](50) NULL,
		[UserName] [nvarchar](50) NULL,
		[Password] [nvarchar](100) NULL,
		[UserNickName] [nvarchar](50) NULL,
		[UserGroupNo] [nvarchar](50) NULL,
		[Notes] [nvarchar](200) NULL,
		[CreateTime] [datetime] NULL,
		[UpdateTime] [datetime] NULL,
		[IsValid] [bit] NULL,
        [CardNo] [nvarchar](50) NULL,
	 CONSTRAINT [PK_t_SYS_User_1] PRIMARY KEY CLUSTERED 
	(
		[id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]
	ALTER TABLE [dbo].[t_SYS_User] ADD  CONSTRAINT [DF_t_SYS_User_IsValid]  DEFAULT ((1)) FOR [IsValid]
end

if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_UserGroup')) < 1
begin
	CREATE TABLE [dbo].[t_SYS_UserGroup](
	    [id] [int] IDENTITY(1,1) NOT NULL,
	    [UserGroupNo] [nvarchar](50) NULL,
	    [UserGroupName] [nvarchar](50) NULL,
	    [UserGroupNameText] [nvarchar](50) NULL,
	    [Notes] [nvarchar](200) NULL,
	    [CreateTime] [datetime] NULL,
	    [UpdateTime] [datetime] NULL,
	    [IsValid] [bit] NULL,
	    [IsDefault] [bit] NULL,
     CONSTRAINT [PK_t_SYS_UserGroup_1] PRIMARY KEY CLUSTERED 
    (
	    [id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]
    ALTER TABLE [dbo].[t_SYS_UserGroup] ADD  CONSTRAINT [DF_t_SYS_UserGroup_IsValid]  DEFAULT ((1)) FOR [IsValid]
    ALTER TABLE [dbo].[t_SYS_UserGroup] ADD  CONSTRAINT [DF_t_SYS_UserGroup_IsDefault]  DEFAULT ((0)) FOR [IsDefault]
end

if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_UserGroupAuthority')) < 1
begin
	CREATE TABLE [dbo].[t_SYS_UserGroupAuthority](
	    [id] [int] IDENTITY(1,1) NOT NULL,
	    [UserGroupNo] [nvarchar](50) NULL,
	    [MenuNo] [nvarchar](50) NULL,
	    [AuthNo] [nvarchar](50) NULL,
        [ParentAuthNo] [nvarchar](50) NULL,
	    [Notes] [nvarchar](200) NULL,
	    [CreateTime] [datetime] NULL,
	    [AuthType] [tinyint] NULL,
     CONSTRAINT [PK_t_SYS_UserGroupAuthority_1] PRIMARY KEY CLUSTERED 
    (
	    [id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]
    ALTER TABLE [dbo].[t_SYS_UserGroupAuthority] ADD  CONSTRAINT [DF_t_SYS_UserGroupAuthority_AuthType]  DEFAULT ((0)) FOR [AuthType]
    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'0其他，1普通窗体权限，2用户组，3导航菜单' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N't_SYS_UserGroupAuthority', @level2type=N'COLUMN',@level2name=N'AuthType'
end

if (select count(*) from sysobjects where id = object_id('dbo.t_SYS_UserGroupMapping')) < 1
begin
    CREATE TABLE [dbo].[t_SYS_UserGroupMapping](
	    [id] [int] IDENTITY(1,1) NOT NULL,
	    [UserName] [nvarchar](50) NULL,
	    [UserGroupNo] [nvarchar](50) NULL,
	    [CreateTime] [datetime] NULL,
	    [UpdateTime] [datetime] NULL,
     CONSTRAINT [PK_t_SYS_UserGroupMapping_1] PRIMARY KEY CLUSTERED 
    (
	    [id] ASC
    )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
    ) ON [PRIMARY]
end
");

                // Each CREATE is wrapped in an existence test against sysobjects. The script
                // therefore creates only the tables that are missing and changes nothing when
                // rerun against a populated database.
                sqlList.Add(sb.ToString());

                DB db = new DB();
                // The tables must exist before the lookups below read t_SYS_UserGroup, which is
                // why this first list is handed to ExecuteSqlTran_1 on its own.
                db.ExecuteSqlTran_1(sqlList);

                // The four has...Account flags record whether each built-in group existed before
                // this run's seed inserts. They decide later whether that group's menu grants are
                // inserted, so they must be read before the seed scripts execute; afterwards every
                // group would exist and no grants would ever be added.
                bool hasDevAccount = true;
                {
                    sb.AppendLine(@"
 select id from t_SYS_UserGroup where UserGroupNo = 'sa'
");
                    // A null result and a result with zero rows both count as the group being
                    // absent, and either sets the flag to false.
                    DataTable dtUserGroup = db.ExecuteDataTable(sb.ToString());
                    if (dtUserGroup == null || dtUserGroup.Rows.Count < 1)
                    {
                        hasDevAccount = false;
                    }
                    // Clearing here keeps this lookup's text out of the next lookup's statement.
                    sb.Clear();
                }


                // The same existence test for the level-1 group; the flag stays true only when at
                // least one row comes back.
                bool hasLevelOneAccount = true;
                {
                    sb.AppendLine(@"
 select id from t_SYS_UserGroup where UserGroupNo = 'level-1'
");
                    DataTable dtUserGroup = db.ExecuteDataTable(sb.ToString());
                    if (dtUserGroup == null || dtUserGroup.Rows.Count < 1)
                    {
                        hasLevelOneAccount = false;
                    }
                    sb.Clear();
                }

                bool hasLevelTwoAccount = true;
                {
                    sb.AppendLine(@"
 select id from t_SYS_UserGroup where UserGroupNo = 'level-2'
");
                    DataTable dtUserGroup = db.ExecuteDataTable(sb.ToString());
                    if (dtUserGroup == null || dtUserGroup.Rows.Count < 1)
                    {
                        hasLevelTwoAccount = false;
                    }
                    sb.Clear();
                }

                // This is the last of the existence checks; the builder is left empty for the seed
                // scripts.
                bool hasLevelThreeAccount = true;
                {
                    sb.AppendLine(@"
 select id from t_SYS_UserGroup where UserGroupNo = 'level-3'
");
                    DataTable dtUserGroup = db.ExecuteDataTable(sb.ToString());
                    if (dtUserGroup == null || dtUserGroup.Rows.Count < 1)
                    {
                        hasLevelThreeAccount = false;
                    }
                    sb.Clear();
                }

                // The builder is already empty after the block above; this Clear marks the start
                // of the seed scripts.
                sb.Clear();
                // AppendFormat puts the string returned by Mtd.md5 into the {0} slot as the seeded
                // user's Password, so any literal brace added to this script later must be written
                // doubled. The group, user and mapping inserts each have their own count test, so
                // rerunning the script adds only the rows that are missing. The user test matches
                // on UserName, not UserNo.
                sb.AppendFormat(@"
    if (select count(*) from t_SYS_UserGroup where UserGroupNo = 'sa') < 1
    begin
        -- 不存在用户组sa，新建sa用户组
        insert into t_SYS_UserGroup (
            [UserGroupNo]
            ,[UserGroupName]
            ,[UserGroupNameText]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
            ,[IsDefault]) values 
        (
            'sa'
            ,'sa'
            ,'开发者权限'
            ,''
            ,getdate()
            ,getdate()
            ,1
            ,0
        )
    end

    --if (select count(*) from t_SYS_User where UserNo='LanteBex') < 1
    if (select count(*) from t_SYS_User where UserName='LanteBex') < 1
    begin
        -- 不存在用户LanteBex，新建
        insert into t_SYS_User (
            [UserNo]
            ,[UserName]
            ,[Password]
            ,[UserNickName]
            --,[UserGroupNo]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
        ) values (
            'LanteBex'
            ,'LanteBex'
            ,'{0}'
            ,'LanteBex'
            --,'sa'
            ,'',getdate(),getdate(),1
        )
    end

    if (select count(*) from [t_SYS_UserGroupMapping] where UserName='LanteBex' and UserGroupNo='sa') < 1
    begin
        -- 不存在用户lantebex和开发者权限组 sa的对应关系，新建
        insert into t_SYS_UserGroupMapping (
        [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime] ) values (
            'LanteBex','sa',getdate(),getdate()
        )
    end
", Mtd.md5("DEV_PASSWORD_PLACEHOLDER"));
                // This script is only queued; none of the seed scripts runs until the
                // ExecuteSqlTran_1 call that follows the default-group check.
                sqlList.Add(sb.ToString());

                sb.Clear();
                // The same three guarded inserts for level-1, where the group number, user name
                // and nickname all share the same text. The mapping row links that user to that
                // group by UserName and UserGroupNo.
                sb.AppendFormat(@"
    if (select count(*) from t_SYS_UserGroup where UserGroupNo = 'level-1') < 1
    begin
        -- 不存在用户组level-1，新建level-1用户组
        insert into t_SYS_UserGroup (
            [UserGroupNo]
            ,[UserGroupName]
            ,[UserGroupNameText]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
            ,[IsDefault]) values 
        (
            'level-1'
            ,'level-1'
            ,'level-1'
            ,''
            ,getdate()
            ,getdate()
            ,1
            ,0
        )
    end

    --if (select count(*) from t_SYS_User where UserNo='level-1') < 1
    if (select count(*) from t_SYS_User where UserName='level-1') < 1
    begin
        -- 不存在用户level-1，新建
        insert into t_SYS_User (
            [UserNo]
            ,[UserName]
            ,[Password]
            ,[UserNickName]
            --,[UserGroupNo]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
        ) values (
            'level-1'
            ,'level-1'
            ,'{0}'
            ,'level-1'
            --,'level-1'
            ,'',getdate(),getdate(),1
        )
    end

    if (select count(*) from [t_SYS_UserGroupMapping] where UserName='level-1' and UserGroupNo='level-1') < 1
    begin
        -- 不存在用户level-1和权限组level-1的对应关系，新建
        insert into t_SYS_UserGroupMapping (
        [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime] ) values (
            'level-1','level-1',getdate(),getdate()
        )
    end
", Mtd.md5("1234"));
                // Queued behind the developer seed script, in the order the groups are built.
                sqlList.Add(sb.ToString());

                sb.Clear();
                // Identical pattern for level-2: a group, a user of the same name with the
                // formatted password, and the mapping between them, each inserted only when
                // absent.
                sb.AppendFormat(@"
    if (select count(*) from t_SYS_UserGroup where UserGroupNo = 'level-2') < 1
    begin
        -- 不存在用户组level-2，新建level-2用户组
        insert into t_SYS_UserGroup (
            [UserGroupNo]
            ,[UserGroupName]
            ,[UserGroupNameText]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
            ,[IsDefault]) values 
        (
            'level-2'
            ,'level-2'
            ,'level-2'
            ,''
            ,getdate()
            ,getdate()
            ,1
            ,0
        )
    end

    --if (select count(*) from t_SYS_User where UserNo='level-2') < 1
    if (select count(*) from t_SYS_User where UserName='level-2') < 1
    begin
        -- 不存在用户level-2，新建
        insert into t_SYS_User (
            [UserNo]
            ,[UserName]
            ,[Password]
            ,[UserNickName]
            --,[UserGroupNo]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
        ) values (
            'level-2'
            ,'level-2'
            ,'{0}'
            ,'level-2'
            --,'level-2'
            ,'',getdate(),getdate(),1
        )
    end

    if (select count(*) from [t_SYS_UserGroupMapping] where UserName='level-2' and UserGroupNo='level-2') < 1
    begin
        -- 不存在用户level-1和权限组level-1的对应关系，新建
        insert into t_SYS_UserGroupMapping (
        [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime] ) values (
            'level-2','level-2',getdate(),getdate()
        )
    end
", Mtd.md5("1234"));
                sqlList.Add(sb.ToString());

                sb.Clear();
                // Identical pattern for level-3, again guarded row by row so that existing rows
                // are kept.
                sb.AppendFormat(@"
    if (select count(*) from t_SYS_UserGroup where UserGroupNo = 'level-3') < 1
    begin
        -- 不存在用户组level-3，新建level-3用户组
        insert into t_SYS_UserGroup (
            [UserGroupNo]
            ,[UserGroupName]
            ,[UserGroupNameText]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
            ,[IsDefault]) values 
        (
            'level-3'
            ,'level-3'
            ,'level-3'
            ,''
            ,getdate()
            ,getdate()
            ,1
            ,0
        )
    end

    --if (select count(*) from t_SYS_User where UserNo='level-3') < 1
    if (select count(*) from t_SYS_User where UserName='level-3') < 1
    begin
        -- 不存在用户level-3，新建
        insert into t_SYS_User (
            [UserNo]
            ,[UserName]
            ,[Password]
            ,[UserNickName]
            --,[UserGroupNo]
            ,[Notes]
            ,[CreateTime]
            ,[UpdateTime]
            ,[IsValid]
        ) values (
            'level-3'
            ,'level-3'
            ,'{0}'
            ,'level-3'
            --,'level-3'
            ,'',getdate(),getdate(),1
        )
    end

    if (select count(*) from [t_SYS_UserGroupMapping] where UserName='level-3' and UserGroupNo='level-3') < 1
    begin
        -- 不存在用户level-1和权限组level-1的对应关系，新建
        insert into t_SYS_UserGroupMapping (
        [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime] ) values (
            'level-3','level-3',getdate(),getdate()
        )
    end
", Mtd.md5("1234"));
                // With this, every built-in seed script is queued.
                sqlList.Add(sb.ToString());

                // GetDefaultGroup queries the database now, before the queued seed scripts run. It
                // returns an empty string only when no group has IsDefault=1, and that is the only
                // case in which the 'default' group and its grants are added. If any other group
                // already carries IsDefault=1, none of this block runs.
                if (string.IsNullOrWhiteSpace(GetDefaultGroup()))
                {
                    sb.Clear();
                    // Unlike the built-in groups, this insert and the authority rows after it have
                    // no existence guard of their own; they rely only on the IsDefault check
                    // above. IsDefault is 1 in this row, which makes it the group GetDefaultGroup
                    // returns from then on.
                    sb.AppendLine(@"
    insert into t_SYS_UserGroup (
        [UserGroupNo]
      ,[UserGroupName]
      ,[UserGroupNameText]
      ,[Notes]
      ,[CreateTime]
      ,[UpdateTime]
      ,[IsValid]
      ,[IsDefault]) values 
    (
        'default'
      ,'default'
      ,'默认用户组'
      ,'未登录的默认权限'
      ,getdate()
      ,getdate()
      ,1
      ,1
    )
");

                    // Each grant gives the default group one menu number, with a null AuthNo and
                    // AuthType 0. Per the group's Notes value, these are the menus available
                    // without a login.
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M001' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M005' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M021' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M023' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M024' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M025' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M026' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M027' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M028' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M053' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M032' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M012' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M013' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M014' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M015' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M016' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M017' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'default' ,'M018' ,null,getdate(),0
    ) ");

                    // The default group row and all of its grants travel as one script string.
                    sqlList.Add(sb.ToString());
                }

                // The list still holds the schema script from the first call, and its existence
                // tests make that repeat change nothing. After it come the seed scripts for sa and
                // the level groups, and the default-group script when it was queued.
                db.ExecuteSqlTran_1(sqlList);


                // Mtd.UseXml chooses where the menu, authority and menu-authority tables come
                // from. They are read either from XML files on disk, which are generated on first
                // use, or from the t_SYS_Menu, t_SYS_UserAuthority and t_SYS_MenuAuthority tables.
                if (Mtd.UseXml)
                {
                    // When the menu file is missing, an empty Root document is written first and
                    // then replaced through _SaveDtToXml. When the file exists, its Row elements
                    // are loaded instead and the built-in menu list is not consulted.
                    if (!File.Exists(Mtd.xmlFilePathMenu))
                    {
                        _CreateXmlFile(Mtd.xmlFilePathMenu);
                        // Generation happens only when Mtd.dtMenu holds no rows, so any rows
                        // placed there earlier are what gets written to the new file.
                        if (Mtd.dtMenu == null || Mtd.dtMenu.Rows.Count < 1)
                        {
                            _GenMenuData(ref Mtd.dtMenu);
                        }
                        // If the table is still empty at this point, _SaveDtToXml returns early
                        // and the empty Root file from _CreateXmlFile remains on disk.
                        _SaveDtToXml(Mtd.xmlFilePathMenu, Mtd.dtMenu);
                    }
                    else
                    {
                        // Reading replaces Mtd.dtMenu with a new table whose columns are all
                        // strings, named after the attributes of the first Row element.
                        _ReadXmlToDt(Mtd.xmlFilePathMenu, ref Mtd.dtMenu);
                    }


                    // The authority table follows the same create-or-load sequence, with its own
                    // file and generator.
                    if (!File.Exists(Mtd.xmlFilePathAuthority))
                    {
                        _CreateXmlFile(Mtd.xmlFilePathAuthority);
                        if (Mtd.dtAuthority == null || Mtd.dtAuthority.Rows.Count < 1)
                        {
                            _GenAuthData(ref Mtd.dtAuthority);
                        }
                        _SaveDtToXml(Mtd.xmlFilePathAuthority, Mtd.dtAuthority);
                    }
                    else
                    {
                        _ReadXmlToDt(Mtd.xmlFilePathAuthority, ref Mtd.dtAuthority);
                    }


                    // The menu-authority table follows the same create-or-load sequence, using
                    // _GenMenuAuthData when the file is missing.
                    if (!File.Exists(Mtd.xmlFilePathMenuAuth))
                    {
                        _CreateXmlFile(Mtd.xmlFilePathMenuAuth);
                        if (Mtd.dtMenuAuth == null || Mtd.dtMenuAuth.Rows.Count < 1)
                        {
                            _GenMenuAuthData(ref Mtd.dtMenuAuth);
                        }
                        _SaveDtToXml(Mtd.xmlFilePathMenuAuth, Mtd.dtMenuAuth);
                    }
                    else
                    {
                        _ReadXmlToDt(Mtd.xmlFilePathMenuAuth, ref Mtd.dtMenuAuth);
                    }

                }
                else
                {
                    // In database mode each table is queried only while it is still null. An empty
                    // but non-null table is kept as it is, unlike the XML branch, which
                    // regenerates on null or empty.
                    if (Mtd.dtMenu == null)
                    {
                        _GetMenuData(ref Mtd.dtMenu);
                    }
                    if (Mtd.dtAuthority == null)
                    {
                        _GetAuthData(ref Mtd.dtAuthority);
                    }
                    if (Mtd.dtMenuAuth == null)
                    {
                        _GetMenuAuthData(ref Mtd.dtMenuAuth);
                    }
                }

                // Clearing drops the schema and seed scripts already executed, so the last
                // ExecuteSqlTran_1 call receives only the grant scripts queued below.
                sqlList.Clear();
                // initSaMenu accumulates one insert per menu row; it stays empty when the sa group
                // already existed.
                string initSaMenu = string.Empty;
                if (!hasDevAccount)
                {
                    // Every row of Mtd.dtMenu, whichever source loaded it, becomes a grant to sa
                    // with a null AuthNo and AuthType 0. Mtd.dtMenu must be non-null here, because
                    // reading Rows from a null table throws.
                    foreach (DataRow dr in Mtd.dtMenu.Rows)
                    {
                        // Single quotes in MenuNo are doubled so the value stays inside its SQL
                        // string literal; for example, a menu number O'1 would be written as
                        // 'O''1'.
                        initSaMenu += string.Format(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) values (
            'sa','{0}',null,0
        )
", dr["MenuNo"].ToString().Replace("'", "''"));
                    }

                    // This is added even when the menu table has no rows, in which case the queued
                    // string is empty.
                    sqlList.Add(initSaMenu);


                    sb.Clear();
                    // INSERT ... SELECT adds one row per user in t_SYS_User for menu M038, with
                    // the user name in AuthNo and AuthType 1. The seed scripts have already run,
                    // so the seeded users are included.
                    sb.AppendLine(@"
    insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M038',UserName,1 from t_SYS_User 
");
                    // The same per-user expansion for menu M039, again with AuthType 1.
                    sb.AppendLine(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M039',UserName,1 from t_SYS_User
");
                    // Both per-user statements travel as a single script string, after the
                    // per-menu grants.
                    sqlList.Add(sb.ToString());
                }

                // Grants for level-1 are inserted only when that group did not exist before this
                // run. A later start, after the group has been created, leaves its existing grant
                // rows untouched.
                if (!hasLevelOneAccount)
                {
                    sb.Clear();
                    // Each row gives level-1 one menu number with a null AuthNo and AuthType 0;
                    // the column description lists 0 as "other".
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M001' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M005' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M032' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M031' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M006' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M007' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M041' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M036' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M037' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M040' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M008' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M009' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M010' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M011' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M012' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M013' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M014' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M015' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M016' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M017' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M018' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M021' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M023' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M024' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M025' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M026' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M027' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M028' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M053' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' ,'M022' ,null,getdate(),0
    ) ");
                    // The level-1 grants form one script string.
                    sqlList.Add(sb.ToString());
                }

                // level-2 grants follow the same only-if-new rule. Its list includes M004 and
                // M038, which level-1 does not receive.
                if (!hasLevelTwoAccount)
                {
                    sb.Clear();
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M001' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M005' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M032' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M004' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M031' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M006' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M007' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M041' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M040' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M008' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M038' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M009' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M010' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M011' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M012' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M013' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M014' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M015' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M016' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M017' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M018' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M021' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M023' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M024' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M025' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M026' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M027' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M028' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M053' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M022' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M036' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' ,'M037' ,null,getdate(),0
    ) ");
                    // The level-2 grants form one script string.
                    sqlList.Add(sb.ToString());
                }

                // Besides level-3's own menus, this block also adds the M037 Reset, Switch and
                // Finish rows for level-2 and level-1. Those rows therefore depend on level-3
                // having been absent, not on their own groups.
                if (!hasLevelThreeAccount)
                {
                    sb.Clear();
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M001' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M005' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M003' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M004' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M031' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M032' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M006' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M007' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M041' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M040' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M008' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M009' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M010' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M011' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M012' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M013' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M014' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M015' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M016' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M017' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M018' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M021' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M023' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M024' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M025' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M026' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M027' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M028' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M053' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M029' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M022' ,null,getdate(),0
    ) ");
                    // These two rows give level-3 M041 and M040 again with AuthType 3, which the
                    // column description names as navigation menu. They sit next to the AuthType 0
                    // rows for the same menus added above.
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M041' ,null,getdate(),3
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M040' ,null,getdate(),3
    ) ");
                    // AuthType 2 rows put a group number in AuthNo: under M034, level-3 is given
                    // entries for the level-1 and level-2 groups.
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' , 'M034' ,'level-1' ,getdate(),2
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' , 'M034' ,'level-2' ,getdate(),2
    ) ");
                    // For menu M037, AuthNo carries button keys (Reset, Switch, Finish) with
                    // AuthType 0, rather than the null AuthNo used for plain menu grants.
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' , 'M037' ,'Reset' ,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' , 'M037' ,'Switch' ,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' , 'M037' ,'Finish' ,getdate(),0
    ) ");
                    // These three rows, and the three after them for level-1, target other groups
                    // even though they sit in the level-3 script.
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' , 'M037' ,'Reset' ,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' , 'M037' ,'Switch' ,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-2' , 'M037' ,'Finish' ,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' , 'M037' ,'Reset' ,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' , 'M037' ,'Switch' ,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-1' , 'M037' ,'Finish' ,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M036' ,null,getdate(),0
    ) ");
                    sb.AppendLine(@"
    insert into t_SYS_UserGroupAuthority ( [UserGroupNo]   ,[MenuNo]     ,[AuthNo]      ,[CreateTime]      ,[AuthType] ) values (
        'level-3' ,'M037' ,null,getdate(),0
    ) ");
                    // All level-3 rows, including those for the other two groups, make up one
                    // script.
                    sqlList.Add(sb.ToString());
                }

                // This call runs only the grant scripts queued since the Clear; when no built-in
                // group was new, the list passed is empty.
                db.ExecuteSqlTran_1(sqlList);

                // This is done last so that a default group inserted earlier in this run can be
                // found.
                if (string.IsNullOrWhiteSpace(Mtd.UserGroupNo))
                {
                    Mtd.UserGroupNo = GetDefaultGroup();
                }
            }
        }

        /// <summary>
        /// 获取系统默认的用户组
        /// </summary>
        /// <returns></returns>
        public string GetDefaultGroup()
        {
            // Returns the UserGroupNo of the first row with IsDefault=1, or an empty string when
            // the result is null or has no rows. When several groups are marked default, the order
            // the database returns decides which one wins. The catch only rethrows, so query
            // errors reach the caller unchanged.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(@"
 select UserGroupNo from t_SYS_UserGroup where IsDefault=1
");
                DataTable dt = new DB().ExecuteDataTable(sb.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    // ToString turns a NULL UserGroupNo into an empty string, which the
                    // constructor's IsNullOrWhiteSpace checks treat the same as having no default
                    // group.
                    return dt.Rows[0]["UserGroupNo"].ToString();
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                throw;
            }
        }

        #region xml与内存表相互写入相关方法

        /// <summary>
        /// 创建空的xml文件
        /// </summary>
        /// <param name="pFilePath">需要创建的xml的文件地址</param>
        private void _CreateXmlFile(string pFilePath)
        {
            // Writes a document holding only an empty Root element. The catch only rethrows, so
            // file-system errors reach the caller with their stack intact.
            try
            {
                // This does nothing when the file already exists, so an existing file's content is
                // never overwritten here.
                if (!File.Exists(pFilePath))//文件不存在时
                {
                    // The parent folder is created when needed; Path.GetDirectoryName returns the
                    // folder part, for example a\b\menu.xml gives a\b.
                    string filePath = Path.GetDirectoryName(pFilePath);
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }
                    // The folder is checked again after creation, and the file is written only
                    // when the folder is present.
                    if (Directory.Exists(filePath))
                    {
                        XmlDocument xmlDoc = new XmlDocument();

                        // Despite its name, rootNode is only the XML declaration header; the
                        // document element is the Root element appended next.
                        XmlNode rootNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");//声明
                        xmlDoc.AppendChild(rootNode);

                        XmlNode Lst = xmlDoc.CreateElement("Root");//创建节点
                        xmlDoc.AppendChild(Lst);

                        // _ReadXmlToDt reads this empty Root document as a table with no columns
                        // and no rows.
                        xmlDoc.Save(pFilePath);
                    }
                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 将数据表保存为xml文件
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pDt"></param>
        protected void _SaveDtToXml(string pFilePath, DataTable pDt)
        {
            try
            {
                // A null or empty table leaves any existing file as it is, so this method cannot
                // be used to empty a file.
                if (pDt == null || pDt.Rows.Count < 1)
                {
                    return;
                }

                // Otherwise the old file is deleted and rebuilt from scratch rather than merged
                // with the new rows.
                if (File.Exists(pFilePath))
                {
                    File.Delete(pFilePath);//删掉原文件
                }
                // The folder handling matches _CreateXmlFile, so a path in a folder that does not
                // exist yet can be saved directly.
                string filePath = Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                if (Directory.Exists(filePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode rootNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");//声明
                    xmlDoc.AppendChild(rootNode);
                    XmlNode Lst = xmlDoc.CreateElement("Root");//创建节点
                    xmlDoc.AppendChild(Lst);

                    XmlNode xn;
                    foreach (DataRow dr in pDt.Rows)
                    {
                        // Each DataRow becomes one Row element and each column one attribute
                        // holding the value's ToString text. Types are lost and DBNull becomes an
                        // empty attribute, and a column name that is not a valid XML name makes
                        // SetAttribute throw.
                        xn = xmlDoc.CreateNode(XmlNodeType.Element, "Row", null);
                        foreach (DataColumn col in pDt.Columns)
                        {
                            ((XmlElement)xn).SetAttribute(col.ColumnName, dr[col.ColumnName].ToString());
                        }
                        // Rows are appended under Root in table order, which is also the order in
                        // which _ReadXmlToDt reads them back.
                        Lst.AppendChild(xn);
                    }

                    // The file is saved only after every row is built, so an exception before this
                    // point leaves the old file deleted and no new one written.
                    xmlDoc.Save(pFilePath);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 将xml文件保存成Dt
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pDt"></param>
        protected void _ReadXmlToDt(string pFilePath, ref DataTable pDt)
        {
            try
            {
                // The caller's table is replaced before anything else. A missing file therefore
                // yields an empty table with no columns, not the previous contents.
                pDt = new DataTable();

                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // The whole file is read as text and parsed; malformed XML throws and reaches
                    // the caller through the rethrow.
                    xmlDoc.LoadXml(File.ReadAllText(pFilePath));
                    if (xmlDoc != null)
                    {
                        int flg = 0;
                        // GetElementsByTagName finds Row elements at any depth below the document
                        // element, not only direct children of Root.
                        XmlNodeList nodelist = xmlDoc.DocumentElement.GetElementsByTagName("Row");
                        XmlElement xe;
                        DataRow dr;
                        foreach (XmlNode xn in nodelist)
                        {
                            xe = xn as XmlElement;
                            if (xe != null)
                            {
                                // flg marks that the columns have been taken from the first Row
                                // element, whose attribute names become string columns. Later rows
                                // may leave attributes out, which leaves DBNull in those cells,
                                // but an attribute not present on the first row makes the DataRow
                                // indexer throw.
                                if (flg == 0)
                                {
                                    foreach (XmlAttribute attr in xe.Attributes)
                                    {
                                        pDt.Columns.Add(attr.Name);
                                    }
                                    flg = 1;
                                }

                                dr = pDt.NewRow();
                                foreach (XmlAttribute attr in xe.Attributes)
                                {
                                    // Values come back as text; for example, Sort="M0102" and
                                    // IsValid="1" are both stored as strings.
                                    dr[attr.Name] = xe.GetAttribute(attr.Name);
                                }
                                pDt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        ///  生成菜单数据，不要将视图对象放在这里生成，视图为窗体操作时生成
        /// </summary>
        /// <param name="pDtMenu"></param>
        private void _GenMenuData(ref DataTable pDtMenu)
        {
            try
            {
                // The table has nine string columns, but each row below supplies eight values:
                // MenuNo, ParentMenuNo, MenuText, Sort, IsDefaultDisplay, IsDefaultEnable, IsValid
                // and Type. WordCode is therefore left DBNull, and the integer 1 values are stored
                // as the string "1".
                pDtMenu = new DataTable();
                pDtMenu.Columns.Add("MenuNo");
                pDtMenu.Columns.Add("ParentMenuNo");
                pDtMenu.Columns.Add("MenuText");
                pDtMenu.Columns.Add("Sort");
                pDtMenu.Columns.Add("IsDefaultDisplay");
                pDtMenu.Columns.Add("IsDefaultEnable");
                pDtMenu.Columns.Add("IsValid");
                pDtMenu.Columns.Add("Type");
                pDtMenu.Columns.Add("WordCode");

                // 添加一级节点
                pDtMenu.Rows.Add(new object[] { "M001", "0", "基本资料", "M01", 1, 1, 1, 1 });
                // ParentMenuNo links a node to its parent: "0" marks a top-level entry such as
                // M001, and M003 here sits under M001. Sort strings grow by two characters per
                // level, as in M21, then M2102, then M210201.
                pDtMenu.Rows.Add(new object[] { "M003", "M001", "原料和料桶", "M0102", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M004", "M001", "配方及参数", "M0103", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M005", "M001", "退出", "M0106", 1, 1, 1, 1 });

                // Each top-level group is added first, then its children, each child naming the
                // group's MenuNo as its parent.
                pDtMenu.Rows.Add(new object[] { "M006", "0", "原料管理", "M06", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M007", "M006", "原料条码管理", "M0601", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M008", "M006", "料桶存量调整", "M0602", 1, 1, 1, 1 });

                pDtMenu.Rows.Add(new object[] { "M009", "0", "生产管理", "M09", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M010", "M009", "工单管理", "M0901", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M011", "M009", "工单完工上报", "M0902", 1, 1, 1, 1 });

                pDtMenu.Rows.Add(new object[] { "M012", "0", "报表查询", "M12", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M013", "M012", "称量记录查询", "M1201", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M014", "M012", "批次条码追溯", "M1202", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M015", "M012", "异常记录查询", "M1203", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M016", "M012", "料桶存量调整记录", "M1204", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M017", "M012", "工单耗用统计", "M1205", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M018", "M012", "料桶入料记录", "M1206", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M019", "M012", "原料耗用查询", "M1207", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M020", "M012", "手动称量查询", "M1208", 1, 1, 1, 1 });

                // The system-settings branch is the deepest: the language entries below hang from
                // M023, which itself hangs from M021.
                pDtMenu.Rows.Add(new object[] { "M021", "0", "系统设置", "M21", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M022", "M021", "修改密码", "M2101", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M023", "M021", "语言", "M2102", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M024", "M023", "简体中文", "M210201", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M025", "M023", "繁體中文", "M210202", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M026", "M023", "English", "M210203", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M027", "M023", "Indonesia", "M210204", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M028", "M023", "TiếngViệt", "M210205", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M053", "M023", "ไทย", "M210205", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M029", "M021", "磅秤参数设置", "M2103", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M030", "M021", "出厂参数设置", "M2104", 1, 1, 1, 1 });

                // Rows need not be grouped by parent; M031 and M032 are added late but still
                // belong under M001, and their Sort values place them among its children.
                pDtMenu.Rows.Add(new object[] { "M031", "M001", "注销", "M0105", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M032", "M001", "登录", "M0104", 1, 1, 1, 1 });

                // M033 is a second-level node that is itself the parent of the user, role,
                // user-role mapping and role-permission entries.
                pDtMenu.Rows.Add(new object[] { "M033", "M021", "用户权限管理", "M2105", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M038", "M033", "用户管理", "M210501", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M034", "M033", "角色管理", "M210502", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M039", "M033", "用户、角色对应关系管理", "M210503", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M035", "M033", "角色权限管理", "M210504", 1, 1, 1, 1 });

                // The constructor grants M036 and its child M037 to the level groups, and M037
                // also carries the Reset, Switch and Finish button keys.
                pDtMenu.Rows.Add(new object[] { "M036", "0", "其他权限", "M36", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M037", "M036", "功能按钮", "M3601", 1, 1, 1, 1 });
                pDtMenu.Rows.Add(new object[] { "M040", "M012", "批次称量报表", "M1200", 1, 1, 1, 1 });

                // M041 is added last and attaches to M006, the same parent as M007 and M008.
                pDtMenu.Rows.Add(new object[] { "M041", "M006", "料桶手工入料", "M0601", 1, 1, 1, 1 });

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 生成权限数据
        /// </summary>
        /// <param name="pDtAuth"></param>
        private void _GenAuthData(ref DataTable pDtAuth)
        {
            try
            {
                // Builds three authority codes, A, D and M, each with display text and an empty
                // WordCode; on a first XML start, _SaveDtToXml writes them to the authority file.
                pDtAuth = new DataTable();

                pDtAuth.Columns.Add("AuthNo");
                pDtAuth.Columns.Add("DefaultText");
                pDtAuth.Columns.Add("WordCode");

                pDtAuth.Rows.Add(new object[] { "A", "新增", "" });
                pDtAuth.Rows.Add(new object[] { "D", "删除", "" });
                pDtAuth.Rows.Add(new object[] { "M", "编辑", "" });
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the default menu-to-authority links that are written when the menu-authority XML
        /// file is missing; each row ties a menu to one of the A, D or M codes from _GenAuthData.
        /// </summary>
        private void _GenMenuAuthData(ref DataTable pDtMenuAuth)
        {
            try
            {
                // There are five string columns; every row below has AuthType "0" and
                // AllRoleDefaultHave "1".
                pDtMenuAuth = new DataTable();

                pDtMenuAuth.Columns.Add("MenuNo");
                pDtMenuAuth.Columns.Add("AuthNo");
                pDtMenuAuth.Columns.Add("AuthType");
                pDtMenuAuth.Columns.Add("ParentAuthNo");
                pDtMenuAuth.Columns.Add("AllRoleDefaultHave");

                // ParentAuthNo chains the codes within each menu: A has parent "0", D points to A
                // and M points to D, so for M007 the chain runs A, then D, then M.
                pDtMenuAuth.Rows.Add(new object[] { "M043", "A", "0", "0", "1" });
                pDtMenuAuth.Rows.Add(new object[] { "M043", "D", "0", "A", "1" });
                pDtMenuAuth.Rows.Add(new object[] { "M043", "M", "0", "D", "1" });

                pDtMenuAuth.Rows.Add(new object[] { "M007", "A", "0", "0", "1" });
                pDtMenuAuth.Rows.Add(new object[] { "M007", "D", "0", "A", "1" });
                pDtMenuAuth.Rows.Add(new object[] { "M007", "M", "0", "D", "1" });
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region 从数据库获取权限信息

        /// <summary>
        /// 从数据库获取菜单信息
        /// </summary>
        /// <param name="pDtMenu"></param>
        private void _GetMenuData(ref DataTable pDtMenu)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Only rows with IsValid=1 are loaded. The column set differs from _GenMenuData,
                // with MenuType, TargetForm and the click and form parameters in place of the
                // display flags. MenuNo and MenuText exist in both, and those are the columns the
                // constructor and _MultiLanguageGenXml read.
                sb.AppendLine(@"select MenuNo,ParentMenuNo,MenuText,MenuType,TargetForm,TargetFormParameter,ClickEventParameter,Sort,IsValid
    from t_SYS_Menu where IsValid=1");
                // pDtMenu takes whatever ExecuteDataTable returns; the constructor's later loop
                // over its Rows needs that result to be non-null.
                pDtMenu = new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从数据库获取权限信息
        /// </summary>
        /// <param name="pDtAuth"></param>
        private void _GetAuthData(ref DataTable pDtAuth)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Reads every row of t_SYS_UserAuthority with no filter. The columns are AuthNo,
                // Notes and AuthType, not the generated AuthNo, DefaultText and WordCode.
                sb.AppendLine(@"select AuthNo,Notes,AuthType from t_SYS_UserAuthority");
                pDtAuth = new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从数据库获取菜单-权限关系信息
        /// </summary>
        /// <param name="pDtMenuAuth"></param>
        private void _GetMenuAuthData(ref DataTable pDtMenuAuth)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Reads only MenuNo, AuthNo and AuthType; the generated table also carries
                // ParentAuthNo and AllRoleDefaultHave.
                sb.AppendLine(@"select MenuNo,AuthNo,AuthType from t_SYS_MenuAuthority");
                pDtMenuAuth = new DB().ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region 生成菜单多语言文件

        /// <summary>
        /// 生成菜单多语言文件
        /// </summary>
        private void _MultiLanguageGenXml()
        {
            // D_WordBank_XML receives the finished table; this method only builds the rows.
            D_WordBank_XML dwx = new D_WordBank_XML();

            string filePath = Mtd.filePathWordBankMenuAuth;

            // There are three string columns, and WordCode holds the menu number, so MenuNo serves
            // as the word code for each menu's text.
            DataTable dtWordBank = new DataTable();
            dtWordBank.Columns.Add("WordCode");
            dtWordBank.Columns.Add("LanguageCode");
            dtWordBank.Columns.Add("LanguageText");

            // Mtd.dtMenu must already be loaded. Each menu row yields four word-bank rows, one per
            // language code, for example M001 gives zh-CN, zh-TW, en-US and id-ID rows.
            foreach (DataRow dr in Mtd.dtMenu.Rows)
            {
                // MenuNo and MenuText are trimmed before use, and zh-CN keeps the menu text as
                // written.
                dtWordBank.Rows.Add(new object[] { dr["MenuNo"].ToString().Trim(), "zh-CN", dr["MenuText"].ToString().Trim() });
                // The zh-TW text goes through StringConvertToTraditional, so simplified characters
                // in the menu text are replaced by traditional ones.
                dtWordBank.Rows.Add(new object[] { dr["MenuNo"].ToString().Trim(), "zh-TW", StringConvertToTraditional(dr["MenuText"].ToString().Trim()) });
                // en-US, and id-ID on the next line, are filled with the same text as zh-CN
                // without conversion.
                dtWordBank.Rows.Add(new object[] { dr["MenuNo"].ToString().Trim(), "en-US", dr["MenuText"].ToString().Trim() });
                dtWordBank.Rows.Add(new object[] { dr["MenuNo"].ToString().Trim(), "id-ID", dr["MenuText"].ToString().Trim() });
            }

            // The file path comes from Mtd.filePathWordBankMenuAuth, read at the start of the
            // method.
            dwx._WriteDtToXmlMultiWordBank(filePath, dtWordBank);
        }

        /// <summary>
        /// 把字符串转换为繁体字
        /// </summary>
        /// <param name="pStr"></param>
        /// <returns></returns>
        public string StringConvertToTraditional(string pStr)
        {
            try
            {
                // Strings.StrConv from the Visual Basic runtime maps simplified Chinese characters
                // to traditional ones. The third argument is the locale ID, passed as 0 here, and
                // the catch only rethrows.
                return Strings.StrConv(pStr, VbStrConv.TraditionalChinese, 0);
            }
            catch
            {
                throw;
            }


        }

        /// <summary>
        /// This is the reverse of StringConvertToTraditional: the same StrConv call with locale ID
        /// 0, converting to simplified characters.
        /// </summary>
        public string StringConvertToSimplified(string pStr)
        {
            try
            {
                // Errors from the conversion reach the caller unchanged through the rethrow below.
                return Strings.StrConv(pStr, VbStrConv.SimplifiedChinese, 0);
            }
            catch
            {
                throw;
            }
        }

        #endregion


    }
}
