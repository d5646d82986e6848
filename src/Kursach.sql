-- Creates the Kursach database that every page of the program queries.
-- Run once on an empty SQL Server: sqlcmd -S .\SQLEXPRESS -f 65001 -i src\Kursach.sql
--
-- Order statuses (OrderBook.Statys): N'Открыт' (open, as OrderBooks sends it), N'Просрочен'
-- (overdue: open for longer than the lending period of 14 days, see UpdateOrderStatys),
-- N'Закрыт' (returned).
-- Dates come from the pages as dd.MM.yyyy text and are converted with style 104.

CREATE DATABASE Kursach COLLATE Cyrillic_General_CI_AS;
GO

USE Kursach;
GO

CREATE TABLE DataUsers (
    UserName nvarchar(50) NOT NULL,
    UserSurname nvarchar(50) NOT NULL,
    UserPassword nvarchar(100) NOT NULL, -- salt:hash from PasswordHash.cs, never the password
    CONSTRAINT PK_DataUsers PRIMARY KEY (UserName, UserSurname)
);

CREATE TABLE DataBook (
    IDBook int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_DataBook PRIMARY KEY,
    Nazvanie nvarchar(200) NOT NULL CONSTRAINT UQ_DataBook_Nazvanie UNIQUE,
    AvtorFIO nvarchar(200) NOT NULL,
    Seria nvarchar(200) NOT NULL,
    Section nvarchar(200) NOT NULL,
    Izdatelstvo nvarchar(200) NOT NULL,
    ISBN nvarchar(50) NOT NULL,
    Artikyl nvarchar(50) NOT NULL,
    Vozrast nvarchar(50) NOT NULL,
    GodIzdaniya nvarchar(50) NOT NULL,
    Kol_vo_str nvarchar(50) NOT NULL,
    Pereplet nvarchar(100) NOT NULL,
    Paper nvarchar(100) NOT NULL,
    Formatk nvarchar(100) NOT NULL,
    Ves nvarchar(50) NOT NULL,
    Pathimg nvarchar(400) NOT NULL,
    Abz1 nvarchar(max) NOT NULL,
    Abz2 nvarchar(max) NOT NULL,
    Abz3 nvarchar(max) NOT NULL,
    Amount int NOT NULL CONSTRAINT DF_DataBook_Amount DEFAULT 1
);

CREATE TABLE DataCards (
    IDCards int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_DataCards PRIMARY KEY,
    CardName nvarchar(50) NOT NULL,
    CardSurname nvarchar(50) NOT NULL,
    CardPatronymic nvarchar(50) NOT NULL,
    CardNumber nvarchar(20) NOT NULL CONSTRAINT UQ_DataCards_Number UNIQUE,
    CONSTRAINT UQ_DataCards_Fio UNIQUE (CardName, CardSurname, CardPatronymic)
);

CREATE TABLE QueBook (
    IDQue int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_QueBook PRIMARY KEY,
    IDBookInQue int NOT NULL CONSTRAINT FK_QueBook_DataBook REFERENCES DataBook (IDBook),
    IDCardInQue int NOT NULL CONSTRAINT FK_QueBook_DataCards REFERENCES DataCards (IDCards)
);

CREATE TABLE OrderBook (
    IDOrder int IDENTITY(1, 1) NOT NULL CONSTRAINT PK_OrderBook PRIMARY KEY,
    IDBookInOrder int NOT NULL CONSTRAINT FK_OrderBook_DataBook REFERENCES DataBook (IDBook),
    IDCardInOrder int NOT NULL CONSTRAINT FK_OrderBook_DataCards REFERENCES DataCards (IDCards),
    DateOrder date NOT NULL,
    DateReturn date NULL,
    Statys nvarchar(20) NOT NULL
);
GO

CREATE VIEW ChangesBook AS
SELECT IDBook, Nazvanie, AvtorFIO, Seria, Section, Izdatelstvo, ISBN, Artikyl, Vozrast, GodIzdaniya,
       Kol_vo_str, Pereplet, Paper, Formatk, Ves, Pathimg, Abz1, Abz2, Abz3
FROM DataBook;
GO

CREATE VIEW ChangesCard AS
SELECT IDCards, CardName, CardSurname, CardPatronymic, CardNumber
FROM DataCards;
GO

CREATE VIEW Debtor AS
SELECT DataBook.Nazvanie, DataBook.AvtorFIO,
       DataCards.CardName + N' ' + DataCards.CardSurname + N' ' + DataCards.CardPatronymic AS Fio,
       DataCards.CardNumber, CONVERT(nvarchar(10), OrderBook.DateOrder, 104) AS DateOrder, OrderBook.Statys
FROM OrderBook
JOIN DataBook ON DataBook.IDBook = OrderBook.IDBookInOrder
JOIN DataCards ON DataCards.IDCards = OrderBook.IDCardInOrder
WHERE OrderBook.Statys <> N'Закрыт';
GO

CREATE PROCEDURE UpdateOrderStatys
AS
    SET NOCOUNT ON;
    UPDATE OrderBook SET Statys = N'Просрочен'
    WHERE Statys = N'Открыт' AND DateOrder < DATEADD(DAY, -14, CAST(GETDATE() AS date));
GO

CREATE PROCEDURE OrderNewBook
    @Nazvanie nvarchar(200), @Avtor nvarchar(200), @Fio nvarchar(200), @Number nvarchar(20),
    @Date nvarchar(10), @status nvarchar(20)
AS
    -- The order points at the book and the card; @Avtor and @Fio follow from them.
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    IF EXISTS (SELECT 1 FROM Debtor WHERE Nazvanie = @Nazvanie AND CardNumber = @Number)
    BEGIN
        RAISERROR (N'Книга уже находится в списке заказов этого читателя', 16, 1);
        RETURN;
    END;
    BEGIN TRANSACTION;
    INSERT INTO OrderBook (IDBookInOrder, IDCardInOrder, DateOrder, Statys)
    SELECT DataBook.IDBook, DataCards.IDCards, CONVERT(date, @Date, 104), @status
    FROM DataBook CROSS JOIN DataCards
    WHERE DataBook.Nazvanie = @Nazvanie AND DataCards.CardNumber = @Number;
    IF @@ROWCOUNT = 0
    BEGIN
        ROLLBACK;
        RAISERROR (N'Такая книга или читательский билет не найдены', 16, 1);
        RETURN;
    END;
    UPDATE DataBook SET Amount = Amount - 1 WHERE Nazvanie = @Nazvanie;
    COMMIT;
GO

CREATE PROCEDURE PersonalReturnBook
    @number nvarchar(20)
AS
    SET NOCOUNT ON;
    SELECT OrderBook.IDOrder, DataBook.Nazvanie, DataBook.AvtorFIO,
           CONVERT(nvarchar(10), OrderBook.DateOrder, 104) AS DateOrder, OrderBook.Statys
    FROM OrderBook
    JOIN DataBook ON DataBook.IDBook = OrderBook.IDBookInOrder
    JOIN DataCards ON DataCards.IDCards = OrderBook.IDCardInOrder
    WHERE DataCards.CardNumber = @number AND OrderBook.Statys <> N'Закрыт';
GO

CREATE PROCEDURE InsertNewReturnBook
    @fio nvarchar(200), @number nvarchar(20), @nazv nvarchar(200), @avtor nvarchar(200), @date nvarchar(10)
AS
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    BEGIN TRANSACTION;
    UPDATE OrderBook SET Statys = N'Закрыт', DateReturn = CONVERT(date, @date, 104)
    FROM OrderBook
    JOIN DataBook ON DataBook.IDBook = OrderBook.IDBookInOrder
    JOIN DataCards ON DataCards.IDCards = OrderBook.IDCardInOrder
    WHERE DataCards.CardNumber = @number AND DataBook.Nazvanie = @nazv AND OrderBook.Statys <> N'Закрыт';
    IF @@ROWCOUNT = 0
    BEGIN
        ROLLBACK;
        RAISERROR (N'Такой заказ не найден', 16, 1);
        RETURN;
    END;
    UPDATE DataBook SET Amount = Amount + 1 WHERE Nazvanie = @nazv;
    COMMIT;
GO

CREATE PROCEDURE InsertNewQue
    @name nvarchar(50), @surname nvarchar(50), @patronymic nvarchar(50), @number nvarchar(20), @book nvarchar(200)
AS
    SET NOCOUNT ON;
    INSERT INTO QueBook (IDBookInQue, IDCardInQue)
    SELECT DataBook.IDBook, DataCards.IDCards
    FROM DataBook CROSS JOIN DataCards
    WHERE DataBook.Nazvanie = @book AND DataCards.CardNumber = @number AND DataCards.CardName = @name
      AND DataCards.CardSurname = @surname AND DataCards.CardPatronymic = @patronymic;
    IF @@ROWCOUNT = 0
        RAISERROR (N'Такой читатель или книга не найдены', 16, 1);
GO

CREATE PROCEDURE InsertNewLibCard
    @name nvarchar(50), @surname nvarchar(50), @patronymic nvarchar(50), @number nvarchar(20)
AS
    SET NOCOUNT ON;
    INSERT INTO DataCards (CardName, CardSurname, CardPatronymic, CardNumber)
    VALUES (@name, @surname, @patronymic, @number);
GO

CREATE PROCEDURE InsertNewBook
    @nazvanie nvarchar(200), @avtor nvarchar(200), @seria nvarchar(200), @section nvarchar(200),
    @izdatelstvo nvarchar(200), @isbn nvarchar(50), @artikyl nvarchar(50), @vozrast nvarchar(50),
    @god nvarchar(50), @str nvarchar(50), @pereplet nvarchar(100), @paper nvarchar(100),
    @format nvarchar(100), @ves nvarchar(50), @img nvarchar(400), @abz1 nvarchar(max),
    @abz2 nvarchar(max), @abz3 nvarchar(max)
AS
    SET NOCOUNT ON;
    INSERT INTO DataBook (Nazvanie, AvtorFIO, Seria, Section, Izdatelstvo, ISBN, Artikyl, Vozrast, GodIzdaniya,
                          Kol_vo_str, Pereplet, Paper, Formatk, Ves, Pathimg, Abz1, Abz2, Abz3)
    VALUES (@nazvanie, @avtor, @seria, @section, @izdatelstvo, @isbn, @artikyl, @vozrast, @god,
            @str, @pereplet, @paper, @format, @ves, @img, @abz1, @abz2, @abz3);
GO

CREATE PROCEDURE DeleteBookFromDataBase
    @id int
AS
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    BEGIN TRANSACTION;
    DELETE FROM QueBook WHERE IDBookInQue = @id;
    DELETE FROM OrderBook WHERE IDBookInOrder = @id;
    DELETE FROM DataBook WHERE IDBook = @id;
    COMMIT;
GO

CREATE PROCEDURE DeleteCardFromDataBase
    @id int
AS
    SET NOCOUNT ON;
    SET XACT_ABORT ON;
    BEGIN TRANSACTION;
    DELETE FROM QueBook WHERE IDCardInQue = @id;
    DELETE FROM OrderBook WHERE IDCardInOrder = @id;
    DELETE FROM DataCards WHERE IDCards = @id;
    COMMIT;
GO

CREATE PROCEDURE PersonlOrderBook
    @id int
AS
    SET NOCOUNT ON;
    SELECT DataBook.Nazvanie, DataBook.AvtorFIO, CONVERT(nvarchar(10), OrderBook.DateOrder, 104) AS DateOrder,
           CONVERT(nvarchar(10), OrderBook.DateReturn, 104) AS DateReturn, OrderBook.Statys
    FROM OrderBook JOIN DataBook ON DataBook.IDBook = OrderBook.IDBookInOrder
    WHERE OrderBook.IDCardInOrder = @id;
GO

CREATE PROCEDURE SearchInSearch
    @nazvanie nvarchar(200), @avtor nvarchar(200), @god nvarchar(50)
AS
    SET NOCOUNT ON;
    SELECT * FROM ChangesBook
    WHERE Nazvanie LIKE N'%' + @nazvanie + N'%' AND AvtorFIO LIKE N'%' + @avtor + N'%'
      AND GodIzdaniya LIKE N'%' + @god + N'%';
GO

CREATE PROCEDURE ChangesBookSearch
    @nazvanie nvarchar(200), @avtor nvarchar(200), @seria nvarchar(200), @section nvarchar(200),
    @izdatelstvo nvarchar(200), @isbn nvarchar(50), @artikyl nvarchar(50), @vozrast nvarchar(50),
    @god nvarchar(50), @str nvarchar(50), @pereplet nvarchar(100), @paper nvarchar(100),
    @format nvarchar(100), @ves nvarchar(50), @img nvarchar(400), @abz1 nvarchar(max),
    @abz2 nvarchar(max), @abz3 nvarchar(max)
AS
    SET NOCOUNT ON;
    SELECT * FROM ChangesBook
    WHERE Nazvanie LIKE N'%' + @nazvanie + N'%' AND AvtorFIO LIKE N'%' + @avtor + N'%'
      AND Seria LIKE N'%' + @seria + N'%' AND Section LIKE N'%' + @section + N'%'
      AND Izdatelstvo LIKE N'%' + @izdatelstvo + N'%' AND ISBN LIKE N'%' + @isbn + N'%'
      AND Artikyl LIKE N'%' + @artikyl + N'%' AND Vozrast LIKE N'%' + @vozrast + N'%'
      AND GodIzdaniya LIKE N'%' + @god + N'%' AND Kol_vo_str LIKE N'%' + @str + N'%'
      AND Pereplet LIKE N'%' + @pereplet + N'%' AND Paper LIKE N'%' + @paper + N'%'
      AND Formatk LIKE N'%' + @format + N'%' AND Ves LIKE N'%' + @ves + N'%'
      AND Pathimg LIKE N'%' + @img + N'%' AND Abz1 LIKE N'%' + @abz1 + N'%'
      AND Abz2 LIKE N'%' + @abz2 + N'%' AND Abz3 LIKE N'%' + @abz3 + N'%';
GO

CREATE PROCEDURE ChangesCardSearch
    @name nvarchar(50), @surname nvarchar(50), @patronymic nvarchar(50), @number nvarchar(20)
AS
    SET NOCOUNT ON;
    SELECT * FROM ChangesCard
    WHERE CardName LIKE N'%' + @name + N'%' AND CardSurname LIKE N'%' + @surname + N'%'
      AND CardPatronymic LIKE N'%' + @patronymic + N'%' AND CardNumber LIKE N'%' + @number + N'%';
GO

CREATE PROCEDURE DebtorSearch
    @nazv nvarchar(200), @avtor nvarchar(200), @fio nvarchar(200), @number nvarchar(20),
    @dateorder nvarchar(10), @statys nvarchar(20)
AS
    SET NOCOUNT ON;
    SELECT * FROM Debtor
    WHERE Nazvanie LIKE N'%' + @nazv + N'%' AND AvtorFIO LIKE N'%' + @avtor + N'%'
      AND Fio LIKE N'%' + @fio + N'%' AND CardNumber LIKE N'%' + @number + N'%'
      AND DateOrder LIKE N'%' + @dateorder + N'%' AND Statys LIKE N'%' + @statys + N'%';
GO
