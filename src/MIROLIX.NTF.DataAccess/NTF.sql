-- NTF schema: tables and the spntf_* procedures that MIROLIX.NTF.DataAccess calls (MariaDB, standing in for SQL Server).
-- Loaded by db/start.sh. Inside a procedure a bare name is its parameter, so columns are always named through their table's alias.

CREATE TABLE NTF_AlertDefinition (
    IdAlertDefinition INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(200) NOT NULL,
    Description VARCHAR(1000),
    SubjectTemplate VARCHAR(1000),
    BodyTemplate LONGBLOB,
    SourceXML LONGTEXT,
    DataType VARCHAR(50),
    ShowAlertOn VARCHAR(50),
    IdUserCreator VARCHAR(50),
    IdUserUpdate VARCHAR(50),
    IsDisabled BOOLEAN NOT NULL DEFAULT 0,
    IdCompany VARCHAR(50)
);

CREATE TABLE NTF_Schedule (
    IdSchedule INT AUTO_INCREMENT PRIMARY KEY,
    IdAlertDefinition INT NOT NULL,
    ToMailListXML LONGTEXT,
    DataType VARCHAR(50),
    ScheduleFrequencyType VARCHAR(50),
    ScheduleEvery INT,
    ScheduleSpecificDay INT,
    ScheduleFrequencyOnceAt VARCHAR(50),
    ScheduleFrequencyEvery INT,
    ScheduleFrequencyDailyType VARCHAR(50),
    ScheduleFrequencyStartingAt VARCHAR(50),
    ScheduleFrequencyEndingAt VARCHAR(50),
    ScheduleStartDate DATETIME,
    ScheduleEndDate DATETIME,
    LastExecute DATETIME,
    IdUserInsert VARCHAR(50),
    IdUserUpdate VARCHAR(50),
    IsDisabled BOOLEAN NOT NULL DEFAULT 0,
    FOREIGN KEY (IdAlertDefinition) REFERENCES NTF_AlertDefinition (IdAlertDefinition)
);

CREATE TABLE NTF_MailMessage (
    IdMailMessage INT AUTO_INCREMENT PRIMARY KEY,
    Subject VARCHAR(1000),
    HtmlContent LONGTEXT,
    PlainTextContent LONGTEXT,
    IdCompany VARCHAR(50)
);

CREATE TABLE NTF_MailRecipients (
    IdMailRecipient INT AUTO_INCREMENT PRIMARY KEY,
    IdMailMessage INT NOT NULL,
    ToUsers TEXT,
    CcUsers TEXT,
    BccUsers TEXT,
    EmailedStatus INT NOT NULL DEFAULT 0,
    EmailedComments TEXT,
    EmailedError TEXT,
    FOREIGN KEY (IdMailMessage) REFERENCES NTF_MailMessage (IdMailMessage)
);

CREATE TABLE NTF_RecipientReference (
    IdRecipientReference INT AUTO_INCREMENT PRIMARY KEY,
    IdMailRecipient INT NOT NULL,
    IdRelation VARCHAR(50),
    DateRelation DATETIME,
    CommentsRelation TEXT,
    FOREIGN KEY (IdMailRecipient) REFERENCES NTF_MailRecipients (IdMailRecipient)
);

CREATE TABLE NTF_BarMessage (
    IdBarMessage INT AUTO_INCREMENT PRIMARY KEY,
    Subject VARCHAR(1000),
    HtmlContent LONGTEXT,
    PlainTextContent LONGTEXT,
    ClassIcon VARCHAR(100),
    Description VARCHAR(1000),
    IdMailMessage INT,
    IdCompany VARCHAR(50),
    CreatedDate DATETIME(6) NOT NULL DEFAULT CURRENT_TIMESTAMP(6),
    FOREIGN KEY (IdMailMessage) REFERENCES NTF_MailMessage (IdMailMessage)
);

CREATE TABLE NTF_BarRecipients (
    IdBarRecipient INT AUTO_INCREMENT PRIMARY KEY,
    IdBarMessage INT,
    IdUser VARCHAR(50),
    ShowedStatus INT NOT NULL DEFAULT 0,
    ShowedDate DATETIME,
    ShowedComments TEXT,
    ReadedStatus INT NOT NULL DEFAULT 0,
    ReadedComments TEXT,
    DiscardedStatus INT NOT NULL DEFAULT 0,
    DiscardedDate DATETIME(6),
    DiscardedComments TEXT,
    FOREIGN KEY (IdBarMessage) REFERENCES NTF_BarMessage (IdBarMessage)
);

DELIMITER //

-- Alerts

CREATE PROCEDURE spntf_Alert_InsertOne(OUT IdAlertDefinition INT, Name VARCHAR(200), Description VARCHAR(1000),
    SubjectTemplate VARCHAR(1000), BodyTemplate LONGBLOB, SourceXML LONGTEXT, DataType VARCHAR(50), ShowAlertOn VARCHAR(50),
    IdUserCreator VARCHAR(50), IsDisabled BOOLEAN, IdCompany VARCHAR(50))
BEGIN
    INSERT INTO NTF_AlertDefinition (Name, Description, SubjectTemplate, BodyTemplate, SourceXML, DataType, ShowAlertOn, IdUserCreator, IsDisabled, IdCompany)
    VALUES (Name, Description, SubjectTemplate, BodyTemplate, SourceXML, DataType, ShowAlertOn, IdUserCreator, IsDisabled, IdCompany);
    SET IdAlertDefinition = LAST_INSERT_ID();
END //

CREATE PROCEDURE spntf_Alert_UpdateOne(IdAlertDefinition INT, Name VARCHAR(200), Description VARCHAR(1000),
    SubjectTemplate VARCHAR(1000), BodyTemplate LONGBLOB, SourceXML LONGTEXT, DataType VARCHAR(50), ShowAlertOn VARCHAR(50),
    IdUserUpdate VARCHAR(50), IsDisabled BOOLEAN, IdCompany VARCHAR(50))
BEGIN
    UPDATE NTF_AlertDefinition a
    SET a.Name = Name, a.Description = Description, a.SubjectTemplate = SubjectTemplate, a.BodyTemplate = BodyTemplate,
        a.SourceXML = SourceXML, a.DataType = DataType, a.ShowAlertOn = ShowAlertOn, a.IdUserUpdate = IdUserUpdate,
        a.IsDisabled = IsDisabled, a.IdCompany = IdCompany
    WHERE a.IdAlertDefinition = IdAlertDefinition;
END //

CREATE PROCEDURE spntf_Alert_SelectOne(IdAlertDefinition INT)
BEGIN
    SELECT a.* FROM NTF_AlertDefinition a WHERE a.IdAlertDefinition = IdAlertDefinition;
END //

CREATE PROCEDURE spntf_Alert_SelectAll()
BEGIN
    SELECT a.* FROM NTF_AlertDefinition a ORDER BY a.IdAlertDefinition;
END //

CREATE PROCEDURE spntf_Alert_SelectParametersByAlertDefinition(IdAlertDefinition INT)
BEGIN
    SELECT a.SourceXML, a.DataType, a.ShowAlertOn FROM NTF_AlertDefinition a WHERE a.IdAlertDefinition = IdAlertDefinition;
END //

CREATE PROCEDURE spntf_Alert_DeleteOne(IdAlertDefinition INT)
BEGIN
    DELETE a FROM NTF_AlertDefinition a WHERE a.IdAlertDefinition = IdAlertDefinition;
END //

CREATE PROCEDURE spntf_Alert_DeleteAlertAndSchedule(IdAlertDefinition INT)
BEGIN
    DELETE s FROM NTF_Schedule s WHERE s.IdAlertDefinition = IdAlertDefinition;
    DELETE a FROM NTF_AlertDefinition a WHERE a.IdAlertDefinition = IdAlertDefinition;
END //

-- Schedules

CREATE PROCEDURE spntf_Schedule_InsertOne(OUT IdSchedule INT, IdAlertDefinition INT, ToMailListXML LONGTEXT, DataType VARCHAR(50),
    ScheduleFrequencyType VARCHAR(50), ScheduleEvery INT, ScheduleSpecificDay INT, ScheduleFrequencyOnceAt VARCHAR(50),
    ScheduleFrequencyEvery INT, ScheduleFrequencyDailyType VARCHAR(50), ScheduleFrequencyStartingAt VARCHAR(50),
    ScheduleFrequencyEndingAt VARCHAR(50), ScheduleStartDate DATETIME, ScheduleEndDate DATETIME, IdUserInsert VARCHAR(50), IsDisabled BOOLEAN)
BEGIN
    INSERT INTO NTF_Schedule (IdAlertDefinition, ToMailListXML, DataType, ScheduleFrequencyType, ScheduleEvery, ScheduleSpecificDay,
        ScheduleFrequencyOnceAt, ScheduleFrequencyEvery, ScheduleFrequencyDailyType, ScheduleFrequencyStartingAt, ScheduleFrequencyEndingAt,
        ScheduleStartDate, ScheduleEndDate, IdUserInsert, IsDisabled)
    VALUES (IdAlertDefinition, ToMailListXML, DataType, ScheduleFrequencyType, ScheduleEvery, ScheduleSpecificDay,
        ScheduleFrequencyOnceAt, ScheduleFrequencyEvery, ScheduleFrequencyDailyType, ScheduleFrequencyStartingAt, ScheduleFrequencyEndingAt,
        ScheduleStartDate, ScheduleEndDate, IdUserInsert, IsDisabled);
    SET IdSchedule = LAST_INSERT_ID();
END //

CREATE PROCEDURE spntf_Schedule_UpdateOne(IdSchedule INT, ToMailListXML LONGTEXT, DataType VARCHAR(50),
    ScheduleFrequencyType VARCHAR(50), ScheduleEvery INT, ScheduleSpecificDay INT, ScheduleFrequencyOnceAt VARCHAR(50),
    ScheduleFrequencyEvery INT, ScheduleFrequencyDailyType VARCHAR(50), ScheduleFrequencyStartingAt VARCHAR(50),
    ScheduleFrequencyEndingAt VARCHAR(50), ScheduleStartDate DATETIME, ScheduleEndDate DATETIME, IdUserUpdate VARCHAR(50), IsDisabled BOOLEAN)
BEGIN
    UPDATE NTF_Schedule s
    SET s.ToMailListXML = ToMailListXML, s.DataType = DataType, s.ScheduleFrequencyType = ScheduleFrequencyType,
        s.ScheduleEvery = ScheduleEvery, s.ScheduleSpecificDay = ScheduleSpecificDay, s.ScheduleFrequencyOnceAt = ScheduleFrequencyOnceAt,
        s.ScheduleFrequencyEvery = ScheduleFrequencyEvery, s.ScheduleFrequencyDailyType = ScheduleFrequencyDailyType,
        s.ScheduleFrequencyStartingAt = ScheduleFrequencyStartingAt, s.ScheduleFrequencyEndingAt = ScheduleFrequencyEndingAt,
        s.ScheduleStartDate = ScheduleStartDate, s.ScheduleEndDate = ScheduleEndDate, s.IdUserUpdate = IdUserUpdate, s.IsDisabled = IsDisabled
    WHERE s.IdSchedule = IdSchedule;
END //

CREATE PROCEDURE spntf_Schedule_SelectByAlertDefinition(IdAlertDefinition INT)
BEGIN
    SELECT s.* FROM NTF_Schedule s WHERE s.IdAlertDefinition = IdAlertDefinition ORDER BY s.IdSchedule;
END //

CREATE PROCEDURE spntf_Schedule_SelectToMailList(IdSchedule INT)
BEGIN
    SELECT s.ToMailListXML FROM NTF_Schedule s WHERE s.IdSchedule = IdSchedule;
END //

CREATE PROCEDURE spntf_Schedule_UpdateLastExecute(IdSchedule INT, LastExecute DATETIME)
BEGIN
    UPDATE NTF_Schedule s SET s.LastExecute = LastExecute WHERE s.IdSchedule = IdSchedule;
END //

CREATE PROCEDURE spntf_Schedule_DeleteByAlertDefinition(IdAlertDefinition INT)
BEGIN
    DELETE s FROM NTF_Schedule s WHERE s.IdAlertDefinition = IdAlertDefinition;
END //

-- Mail messages

CREATE PROCEDURE spntf_MailMessage_InsertOne(Subject VARCHAR(1000), HtmlContent LONGTEXT, PlainTextContent LONGTEXT,
    IdCompany VARCHAR(50), OUT IdMailMessage INT)
BEGIN
    INSERT INTO NTF_MailMessage (Subject, HtmlContent, PlainTextContent, IdCompany) VALUES (Subject, HtmlContent, PlainTextContent, IdCompany);
    SET IdMailMessage = LAST_INSERT_ID();
END //

-- MailMessage.UpdateOne passes only the message's id, and no data to write.
CREATE PROCEDURE spntf_MailMessage_UpdateOne(IdMailMessage INT)
BEGIN
END //

CREATE PROCEDURE spntf_MailMessage_SelectAll()
BEGIN
    SELECT m.* FROM NTF_MailMessage m ORDER BY m.IdMailMessage;
END //

CREATE PROCEDURE spntf_MailMessage_SelectOne(IdMailMessage INT)
BEGIN
    SELECT m.* FROM NTF_MailMessage m WHERE m.IdMailMessage = IdMailMessage;
END //

CREATE PROCEDURE spntf_MailMessage_DeleteOne(IdMailMessage INT)
BEGIN
    DELETE m FROM NTF_MailMessage m WHERE m.IdMailMessage = IdMailMessage;
END //

CREATE PROCEDURE spntf_MailMessage_UpdateStatusByMailMessage(IdMailMessage INT, Status INT, Comments TEXT, Error TEXT)
BEGIN
    UPDATE NTF_MailRecipients r SET r.EmailedStatus = Status, r.EmailedComments = Comments, r.EmailedError = Error
    WHERE r.IdMailMessage = IdMailMessage;
END //

-- Mail recipients

CREATE PROCEDURE spntf_MailRecipients_InsertOne(IdMailMessage INT, ToUsers TEXT, CcUsers TEXT, BccUsers TEXT, OUT IdMailRecipient INT)
BEGIN
    INSERT INTO NTF_MailRecipients (IdMailMessage, ToUsers, CcUsers, BccUsers) VALUES (IdMailMessage, ToUsers, CcUsers, BccUsers);
    SET IdMailRecipient = LAST_INSERT_ID();
END //

CREATE PROCEDURE spntf_MailRecipients_UpdateOne(IdMailRecipients INT, IdMailMessage INT, ToUsers TEXT, CcUsers TEXT, BccUsers TEXT,
    EmailedStatus INT, EmailedComments TEXT, EmailedError TEXT)
BEGIN
    UPDATE NTF_MailRecipients r
    SET r.IdMailMessage = IdMailMessage, r.ToUsers = ToUsers, r.CcUsers = CcUsers, r.BccUsers = BccUsers,
        r.EmailedStatus = EmailedStatus, r.EmailedComments = EmailedComments, r.EmailedError = EmailedError
    WHERE r.IdMailRecipient = IdMailRecipients;
END //

CREATE PROCEDURE spntf_MailRecipients_SelectAll()
BEGIN
    SELECT r.* FROM NTF_MailRecipients r ORDER BY r.IdMailRecipient;
END //

CREATE PROCEDURE spntf_MailRecipients_SelectOne(IdMailRecipient INT)
BEGIN
    SELECT r.* FROM NTF_MailRecipients r WHERE r.IdMailRecipient = IdMailRecipient;
END //

CREATE PROCEDURE spntf_MailRecipients_DeleteOne(IdMailRecipient INT)
BEGIN
    DELETE r FROM NTF_MailRecipients r WHERE r.IdMailRecipient = IdMailRecipient;
END //

-- Recipient references

CREATE PROCEDURE spntf_RecipientReference_InsertOne(IdMailRecipient INT, IdRelation VARCHAR(50), DateRelation DATETIME, CommentsRelation TEXT)
BEGIN
    INSERT INTO NTF_RecipientReference (IdMailRecipient, IdRelation, DateRelation, CommentsRelation)
    VALUES (IdMailRecipient, IdRelation, DateRelation, CommentsRelation);
END //

CREATE PROCEDURE spntf_RecipientReference_SelectByReference(IdReference VARCHAR(50), DateReference DATETIME)
BEGIN
    SELECT rr.* FROM NTF_RecipientReference rr WHERE rr.IdRelation = IdReference AND rr.DateRelation = DateReference ORDER BY rr.IdRecipientReference;
END //

CREATE PROCEDURE spntf_RecipientReference_SelectOne(IdRecipientReference INT)
BEGIN
    SELECT rr.* FROM NTF_RecipientReference rr WHERE rr.IdRecipientReference = IdRecipientReference;
END //

-- Bar messages

CREATE PROCEDURE spntf_BarMessage_InsertOne(IdUser VARCHAR(50), Subject VARCHAR(1000), HtmlContent LONGTEXT, PlainTextContent LONGTEXT,
    ClassIcon VARCHAR(100), Description VARCHAR(1000), IdMailMessage INT, IdCompany VARCHAR(50), OUT IdBarMessage INT)
BEGIN
    INSERT INTO NTF_BarMessage (Subject, HtmlContent, PlainTextContent, ClassIcon, Description, IdMailMessage, IdCompany)
    VALUES (Subject, HtmlContent, PlainTextContent, ClassIcon, Description, IdMailMessage, IdCompany);
    SET IdBarMessage = LAST_INSERT_ID();
    INSERT INTO NTF_BarRecipients (IdBarMessage, IdUser) VALUES (IdBarMessage, IdUser);
END //

-- BarMessage.UpdateOne passes only the message's id, and no data to write.
CREATE PROCEDURE spntf_BarMessage_UpdateOne(IdBarMessage INT)
BEGIN
END //

CREATE PROCEDURE spntf_BarMessage_SelectAll()
BEGIN
    SELECT m.* FROM NTF_BarMessage m ORDER BY m.IdBarMessage;
END //

CREATE PROCEDURE spntf_BarMessage_SelectOne(IdBarMessage INT)
BEGIN
    SELECT m.* FROM NTF_BarMessage m WHERE m.IdBarMessage = IdBarMessage;
END //

CREATE PROCEDURE spntf_BarMessage_DeleteOne(IdBarMessage INT)
BEGIN
    DELETE r FROM NTF_BarRecipients r WHERE r.IdBarMessage = IdBarMessage;
    DELETE m FROM NTF_BarMessage m WHERE m.IdBarMessage = IdBarMessage;
END //

-- Bar recipients: which user's bar shows a message, and whether it was showed, read or discarded

CREATE PROCEDURE spntf_BarRecipients_InsertOne(OUT IdBarRecipient INT)
BEGIN
    INSERT INTO NTF_BarRecipients () VALUES ();
    SET IdBarRecipient = LAST_INSERT_ID();
END //

CREATE PROCEDURE spntf_BarRecipients_UpdateOne(IdBarRecipient INT, IdBarMessage INT, IdUser VARCHAR(50), ShowedStatus INT, ShowedComments TEXT,
    ReadedStatus INT, ReadedComments TEXT, DiscardedStatus INT, DiscardedComments TEXT)
BEGIN
    UPDATE NTF_BarRecipients r
    SET r.IdBarMessage = IdBarMessage, r.IdUser = IdUser, r.ShowedStatus = ShowedStatus, r.ShowedComments = ShowedComments,
        r.ReadedStatus = ReadedStatus, r.ReadedComments = ReadedComments, r.DiscardedStatus = DiscardedStatus, r.DiscardedComments = DiscardedComments
    WHERE r.IdBarRecipient = IdBarRecipient;
END //

CREATE PROCEDURE spntf_BarRecipients_SelectAll()
BEGIN
    SELECT r.* FROM NTF_BarRecipients r ORDER BY r.IdBarRecipient;
END //

CREATE PROCEDURE spntf_BarRecipients_SelectOne(IdBarRecipient INT)
BEGIN
    SELECT r.* FROM NTF_BarRecipients r WHERE r.IdBarRecipient = IdBarRecipient;
END //

CREATE PROCEDURE spntf_BarRecipients_DeleteOne(IdBarRecipient INT)
BEGIN
    DELETE r FROM NTF_BarRecipients r WHERE r.IdBarRecipient = IdBarRecipient;
END //

CREATE PROCEDURE spntf_BarRecipients_SelectNotShowed(OUT CntNotShowed INT, IdUser VARCHAR(50), IdCompany VARCHAR(50))
BEGIN
    SELECT COUNT(*) INTO CntNotShowed
    FROM NTF_BarRecipients r JOIN NTF_BarMessage m ON m.IdBarMessage = r.IdBarMessage
    WHERE r.IdUser = IdUser AND m.IdCompany = IdCompany AND r.DiscardedStatus = 0 AND r.ShowedStatus = 0;
END //

CREATE PROCEDURE spntf_BarRecipients_SelectForBarNotification(IdCompany VARCHAR(50), IdUser VARCHAR(50))
BEGIN
    SELECT r.IdBarRecipient, r.IdBarMessage, r.ShowedStatus, r.ReadedStatus, m.Subject, m.HtmlContent, m.PlainTextContent,
        m.ClassIcon, m.Description, m.IdMailMessage, m.CreatedDate
    FROM NTF_BarRecipients r JOIN NTF_BarMessage m ON m.IdBarMessage = r.IdBarMessage
    WHERE r.IdUser = IdUser AND m.IdCompany = IdCompany AND r.DiscardedStatus = 0
    ORDER BY m.CreatedDate DESC, m.IdBarMessage DESC;
END //

CREATE PROCEDURE spntf_BarRecipients_SelectForHistory(IdCompany VARCHAR(50), IdUser VARCHAR(50))
BEGIN
    SELECT r.IdBarRecipient, r.IdBarMessage, r.ShowedStatus, r.ReadedStatus, r.DiscardedStatus, m.Subject, m.HtmlContent,
        m.PlainTextContent, m.ClassIcon, m.Description, m.IdMailMessage, m.CreatedDate
    FROM NTF_BarRecipients r JOIN NTF_BarMessage m ON m.IdBarMessage = r.IdBarMessage
    WHERE r.IdUser = IdUser AND m.IdCompany = IdCompany
    ORDER BY m.CreatedDate DESC, m.IdBarMessage DESC;
END //

CREATE PROCEDURE spntf_BarRecipients_UpdateShowed(IdBarRecipient INT, ShowedStatus INT, ShowedDate DATETIME, ShowedComments TEXT)
BEGIN
    UPDATE NTF_BarRecipients r SET r.ShowedStatus = ShowedStatus, r.ShowedDate = ShowedDate, r.ShowedComments = ShowedComments
    WHERE r.IdBarRecipient = IdBarRecipient;
END //

CREATE PROCEDURE spntf_BarRecipients_UpdateReaded(IdBarRecipient INT, ReadedStatus INT, ReadedComments TEXT)
BEGIN
    UPDATE NTF_BarRecipients r SET r.ReadedStatus = ReadedStatus, r.ReadedComments = ReadedComments
    WHERE r.IdBarRecipient = IdBarRecipient;
END //

CREATE PROCEDURE spntf_BarRecipients_UpdateDiscardedFromBar(IdBarRecipient INT, ReadedStatus INT, ReadedComments TEXT,
    DiscardedStatus INT, DiscardedComments TEXT)
BEGIN
    UPDATE NTF_BarRecipients r
    SET r.ReadedStatus = ReadedStatus, r.ReadedComments = ReadedComments, r.DiscardedStatus = DiscardedStatus,
        r.DiscardedDate = NOW(6), r.DiscardedComments = DiscardedComments
    WHERE r.IdBarRecipient = IdBarRecipient;
END //

CREATE PROCEDURE spntf_BarRecipients_UpdateDiscardedAll(LastDiscarded DATETIME(6), DiscardedStatus INT, DiscardedDate DATETIME(6), DiscardedComments TEXT)
BEGIN
    UPDATE NTF_BarRecipients r JOIN NTF_BarMessage m ON m.IdBarMessage = r.IdBarMessage
    SET r.DiscardedStatus = DiscardedStatus, r.DiscardedDate = DiscardedDate, r.DiscardedComments = DiscardedComments
    WHERE r.DiscardedStatus = 0 AND m.CreatedDate <= LastDiscarded;
END //

DELIMITER ;
