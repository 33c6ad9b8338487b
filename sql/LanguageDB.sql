-- Word bank and language tables for UserAuthority's dialogs: frm_template.SetLanguage reads
-- t_SYS_FormWordMapping and t_SYS_MultiLanguageWords of the database named by LanguageDB (AMMWS_Language),
-- B_WordBank.GetWords reads t_SYS_WordBank of the program's database (AWS_V5), whose rows are the host's.
-- Runs as it is on SQL Server and in the SQL Server stand-in (stubs/SqlServer); running it again changes nothing.

if (select count(*) from [AMMWS_Language].[dbo].sysobjects where id = object_id('[AMMWS_Language].[dbo].t_SYS_MultiLanguageWords')) < 1
begin
    CREATE TABLE [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords](
        [id] [int] IDENTITY(1,1) NOT NULL,
        [WordCode] [nvarchar](50) NULL,
        [LanguageCode] [nvarchar](20) NULL,
        [LanguageText] [nvarchar](500) NULL,
     CONSTRAINT [PK_t_SYS_MultiLanguageWords] PRIMARY KEY CLUSTERED
    (
        [id] ASC
    )) ON [PRIMARY]
end

if (select count(*) from [AMMWS_Language].[dbo].sysobjects where id = object_id('[AMMWS_Language].[dbo].t_SYS_FormWordMapping')) < 1
begin
    CREATE TABLE [AMMWS_Language].[dbo].[t_SYS_FormWordMapping](
        [id] [int] IDENTITY(1,1) NOT NULL,
        [FormName] [nvarchar](100) NULL,
        [ControlName] [nvarchar](100) NULL,
        [WordCode] [nvarchar](50) NULL,
        [WeighingType] [nvarchar](20) NULL,
     CONSTRAINT [PK_t_SYS_FormWordMapping] PRIMARY KEY CLUSTERED
    (
        [id] ASC
    )) ON [PRIMARY]
end

if (select count(*) from [AWS_V5].[dbo].sysobjects where id = object_id('[AWS_V5].[dbo].t_SYS_WordBank')) < 1
begin
    CREATE TABLE [AWS_V5].[dbo].[t_SYS_WordBank](
        [id] [int] IDENTITY(1,1) NOT NULL,
        [WordGroup] [nvarchar](50) NULL,
        [WordCode] [nvarchar](50) NULL,
        [SortID] [nvarchar](20) NULL,
        [LanguageWordCode] [nvarchar](50) NULL,
     CONSTRAINT [PK_t_SYS_WordBank] PRIMARY KEY CLUSTERED
    (
        [id] ASC
    )) ON [PRIMARY]
end

if (select count(*) from [AMMWS_Language].[dbo].t_SYS_MultiLanguageWords where WordCode in ('UA0001', 'UA0002', 'UA0003', 'UA0004', 'UA0005', 'UA0006', 'UA0007', 'UA0008', 'UA0009', 'UA0010', 'UA0011', 'UA0012', 'UA0013', 'UA0014', 'UA0015', 'UA0016', 'UA0017', 'UA0018', 'UA0019', 'W0067', 'W0626', 'W0647', 'W0648', 'W0649', 'W0650', 'W0651', 'W0652', 'W0653', 'W0654', 'W0655', 'W0657', 'W0658', 'W0660')) < 1
begin
    insert into [AMMWS_Language].[dbo].t_SYS_MultiLanguageWords ([WordCode], [LanguageCode], [LanguageText]) values
        ('UA0001', 'zh-CN', N'用户登录'), ('UA0001', 'en-US', N'User login'),
        ('UA0002', 'zh-CN', N'用户账号'), ('UA0002', 'en-US', N'Account'),
        ('UA0003', 'zh-CN', N'密码'), ('UA0003', 'en-US', N'Password'),
        ('UA0004', 'zh-CN', N'记住账号'), ('UA0004', 'en-US', N'Remember account'),
        ('UA0005', 'zh-CN', N'记住密码'), ('UA0005', 'en-US', N'Remember password'),
        ('UA0006', 'zh-CN', N'登录'), ('UA0006', 'en-US', N'Log in'),
        ('UA0007', 'zh-CN', N'取消'), ('UA0007', 'en-US', N'Cancel'),
        ('UA0008', 'zh-CN', N'确定'), ('UA0008', 'en-US', N'OK'),
        ('UA0009', 'zh-CN', N'新增用户'), ('UA0009', 'en-US', N'Add user'),
        ('UA0010', 'zh-CN', N'用户编号'), ('UA0010', 'en-US', N'User No.'),
        ('UA0011', 'zh-CN', N'用户名'), ('UA0011', 'en-US', N'User name'),
        ('UA0012', 'zh-CN', N'备注'), ('UA0012', 'en-US', N'Notes'),
        ('UA0013', 'zh-CN', N'卡号'), ('UA0013', 'en-US', N'Card No.'),
        ('UA0014', 'zh-CN', N'是否有效'), ('UA0014', 'en-US', N'Valid'),
        ('UA0015', 'zh-CN', N'新增用户组'), ('UA0015', 'en-US', N'Add role'),
        ('UA0016', 'zh-CN', N'用户组编号'), ('UA0016', 'en-US', N'Role No.'),
        ('UA0017', 'zh-CN', N'用户组名称'), ('UA0017', 'en-US', N'Role name'),
        ('UA0018', 'zh-CN', N'用户组权限管理'), ('UA0018', 'en-US', N'Role rights'),
        ('UA0019', 'zh-CN', N'用户组'), ('UA0019', 'en-US', N'Role'),
        ('W0067', 'zh-CN', N'无效密码！'), ('W0067', 'en-US', N'Invalid password!'),
        ('W0626', 'zh-CN', N'用户名不存在！'), ('W0626', 'en-US', N'The user name does not exist!'),
        ('W0647', 'zh-CN', N'编辑角色'), ('W0647', 'en-US', N'Edit role'),
        ('W0648', 'zh-CN', N'请输入角色编号'), ('W0648', 'en-US', N'Please enter the role number'),
        ('W0649', 'zh-CN', N'请输入角色名称'), ('W0649', 'en-US', N'Please enter the role name'),
        ('W0650', 'zh-CN', N'该角色编号已存在，请重新输入'), ('W0650', 'en-US', N'This role number already exists, please enter another one'),
        ('W0651', 'zh-CN', N'新增成功'), ('W0651', 'en-US', N'Added'),
        ('W0652', 'zh-CN', N'新增失败'), ('W0652', 'en-US', N'Adding failed'),
        ('W0653', 'zh-CN', N'编辑成功'), ('W0653', 'en-US', N'Saved'),
        ('W0654', 'zh-CN', N'编辑失败'), ('W0654', 'en-US', N'Saving failed'),
        ('W0655', 'zh-CN', N'编辑用户'), ('W0655', 'en-US', N'Edit user'),
        ('W0657', 'zh-CN', N'请输入登录账号'), ('W0657', 'en-US', N'Please enter the account'),
        ('W0658', 'zh-CN', N'请输入密码'), ('W0658', 'en-US', N'Please enter the password'),
        ('W0660', 'zh-CN', N'登录账号【{0}】已存在，请重新输入'), ('W0660', 'en-US', N'The account [{0}] already exists, please enter another one')
end

if (select count(*) from [AMMWS_Language].[dbo].t_SYS_FormWordMapping where WeighingType = 'W' and FormName in ('frm_LoginComboBox', 'frm_UserAUser', 'frm_UserAGroup', 'frm_GroupAuthUserWinform')) < 1
begin
    insert into [AMMWS_Language].[dbo].t_SYS_FormWordMapping ([FormName], [ControlName], [WordCode], [WeighingType]) values
        ('frm_LoginComboBox', 'frm_LoginComboBox', 'UA0001', 'W'),
        ('frm_LoginComboBox', 'lblUserName', 'UA0002', 'W'),
        ('frm_LoginComboBox', 'lblPassword', 'UA0003', 'W'),
        ('frm_LoginComboBox', 'chkRememberUser', 'UA0004', 'W'),
        ('frm_LoginComboBox', 'chkRememberPassword', 'UA0005', 'W'),
        ('frm_LoginComboBox', 'btnOK', 'UA0006', 'W'),
        ('frm_LoginComboBox', 'btnCancel', 'UA0007', 'W'),
        ('frm_LoginComboBox', 'W0067', 'W0067', 'W'),
        ('frm_LoginComboBox', 'W0626', 'W0626', 'W'),
        ('frm_UserAUser', 'frm_UserAUser', 'UA0009', 'W'),
        ('frm_UserAUser', 'lblUserNo', 'UA0010', 'W'),
        ('frm_UserAUser', 'lblUserName', 'UA0002', 'W'),
        ('frm_UserAUser', 'lblPassword', 'UA0003', 'W'),
        ('frm_UserAUser', 'lblUserNickName', 'UA0011', 'W'),
        ('frm_UserAUser', 'lblNotes', 'UA0012', 'W'),
        ('frm_UserAUser', 'lblCardNo', 'UA0013', 'W'),
        ('frm_UserAUser', 'chkIsValid', 'UA0014', 'W'),
        ('frm_UserAUser', 'btnOK', 'UA0008', 'W'),
        ('frm_UserAUser', 'btnCancel', 'UA0007', 'W'),
        ('frm_UserAUser', 'W0651', 'W0651', 'W'),
        ('frm_UserAUser', 'W0652', 'W0652', 'W'),
        ('frm_UserAUser', 'W0653', 'W0653', 'W'),
        ('frm_UserAUser', 'W0654', 'W0654', 'W'),
        ('frm_UserAUser', 'W0655', 'W0655', 'W'),
        ('frm_UserAUser', 'W0657', 'W0657', 'W'),
        ('frm_UserAUser', 'W0658', 'W0658', 'W'),
        ('frm_UserAUser', 'W0660', 'W0660', 'W'),
        ('frm_UserAGroup', 'frm_UserAGroup', 'UA0015', 'W'),
        ('frm_UserAGroup', 'lblUserGroupNo', 'UA0016', 'W'),
        ('frm_UserAGroup', 'lblUserGroupName', 'UA0017', 'W'),
        ('frm_UserAGroup', 'lblUserGroupName2', 'UA0017', 'W'),
        ('frm_UserAGroup', 'lblNotes', 'UA0012', 'W'),
        ('frm_UserAGroup', 'chkIsValid', 'UA0014', 'W'),
        ('frm_UserAGroup', 'btnOK', 'UA0008', 'W'),
        ('frm_UserAGroup', 'btnCancel', 'UA0007', 'W'),
        ('frm_UserAGroup', 'W0647', 'W0647', 'W'),
        ('frm_UserAGroup', 'W0648', 'W0648', 'W'),
        ('frm_UserAGroup', 'W0649', 'W0649', 'W'),
        ('frm_UserAGroup', 'W0650', 'W0650', 'W'),
        ('frm_UserAGroup', 'W0651', 'W0651', 'W'),
        ('frm_UserAGroup', 'W0652', 'W0652', 'W'),
        ('frm_UserAGroup', 'W0653', 'W0653', 'W'),
        ('frm_UserAGroup', 'W0654', 'W0654', 'W'),
        ('frm_GroupAuthUserWinform', 'frm_GroupAuthUserWinform', 'UA0018', 'W'),
        ('frm_GroupAuthUserWinform', 'lblUserGroup', 'UA0019', 'W')
end
