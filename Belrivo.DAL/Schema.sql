-- The Belrivo database: one table for each entity that the data layer maps, with the columns,
-- types and keys that its [Table]/[Column] attributes declare and the foreign keys of its
-- associations. Batches are separated by GO lines.
CREATE TABLE [dbo].[fw_Client] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [Name] NVARCHAR(256) NOT NULL,
    [Email] NVARCHAR(256) NULL,
    [MobilePhone] NVARCHAR(50) NULL,
    [Phone] NVARCHAR(50) NULL,
    [Phone1] NVARCHAR(50) NULL
)
GO
CREATE TABLE [dbo].[fw_Product] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [Title] NVARCHAR(256) NOT NULL,
    [DefaultUnit] INT NULL,
    [AvailableUnit] NVARCHAR(MAX) NULL
)
GO
CREATE TABLE [dbo].[fw_ProductBatch] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [ProductId] UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[fw_Product] ([ID]) ON DELETE CASCADE,
    [Number] NVARCHAR(50) NOT NULL,
    [InitialStock] INT NOT NULL,
    [Date] DATETIME NOT NULL,
    [UsedByDate] DATETIME NULL
)
GO
CREATE TABLE [dbo].[fw_Supplier] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [Name] NVARCHAR(150) NOT NULL,
    [RMPNumber] NVARCHAR(150) NOT NULL
)
GO
CREATE TABLE [dbo].[fw_ClientProduct] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [ClientId] UNIQUEIDENTIFIER NOT NULL,
    [ProductId] UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[fw_Product] ([ID]),
    [OpeningStock] INT NOT NULL,
    [OpeningDate] DATETIME NOT NULL,
    [ClosingStock] INT NOT NULL,
    [ClosingDate] DATETIME NULL
)
GO
CREATE TABLE [dbo].[fw_PackingSlip] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [Reference] NVARCHAR(50) NOT NULL,
    [Date] DATETIME NOT NULL,
    [FromLocation] NVARCHAR(256) NULL,
    [FromRMP] NVARCHAR(50) NULL,
    [ToLocation] NVARCHAR(256) NULL,
    [ToRMP] NVARCHAR(50) NULL,
    [AwbNumber] NVARCHAR(50) NULL,
    [Operator] NVARCHAR(256) NULL,
    [Completed] DATETIME NULL,
    [Logs] NVARCHAR(MAX) NULL
)
GO
CREATE TABLE [dbo].[fw_ClientTransfer] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [ClientId] UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[fw_Client] ([ID]) ON DELETE CASCADE,
    [Code] NVARCHAR(50) NOT NULL,
    [Date] DATETIME NOT NULL,
    [IsLoadOut] BIT NOT NULL,
    [FromLocation] NVARCHAR(256) NULL,
    [FromRMP] NVARCHAR(50) NULL,
    [ToLocation] NVARCHAR(256) NULL,
    [ToRMP] NVARCHAR(50) NULL,
    [TransferFromId] UNIQUEIDENTIFIER NULL REFERENCES [dbo].[fw_ClientTransfer] ([ID]),
    [TransportCompany] NVARCHAR(256) NULL,
    [ConditionOfVehicle] NVARCHAR(50) NULL,
    [NonConformingProduct] BIT NOT NULL,
    [ContainerNumber] NVARCHAR(50) NULL,
    [SealNumber] NVARCHAR(50) NULL,
    [CanNumber] NVARCHAR(50) NULL,
    [AwbNumber] NVARCHAR(50) NULL,
    [VehicleRegistration] NVARCHAR(50) NULL,
    [IsDraft] BIT NOT NULL,
    [Operator] NVARCHAR(100) NULL,
    [Logs] NVARCHAR(MAX) NULL,
    [PackingSlipId] UNIQUEIDENTIFIER NULL REFERENCES [dbo].[fw_PackingSlip] ([ID]) ON DELETE SET NULL,
    [IsLocal] BIT NOT NULL,
    [Notes] NVARCHAR(MAX) NULL,
    [EdIdentification] NVARCHAR(128) NULL,
    [ExportTo] NVARCHAR(128) NULL
)
GO
CREATE TABLE [dbo].[fw_ClientTransferItem] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [TransferId] UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[fw_ClientTransfer] ([ID]) ON DELETE CASCADE,
    [BatchId] UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[fw_ProductBatch] ([ID]) ON DELETE CASCADE,
    [Quantity] INT NOT NULL,
    [Reference] NVARCHAR(100) NULL,
    [RelatedTransferItemId] UNIQUEIDENTIFIER NULL REFERENCES [dbo].[fw_ClientTransferItem] ([ID]),
    [RemainingStock] INT NOT NULL,
    [Unit] INT NULL
)
GO
CREATE TABLE [dbo].[fw_ClientTransferRelations] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [TransferId] UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[fw_ClientTransfer] ([ID]),
    [RelTransferId] UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[fw_ClientTransfer] ([ID])
)
GO
CREATE TABLE [dbo].[fw_ShippingParcels] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [Barcode] NVARCHAR(128) NOT NULL,
    [Comment] NVARCHAR(MAX) NULL,
    [BgColor] NVARCHAR(16) NULL,
    [FontColor] NVARCHAR(16) NULL,
    [CreatedUtc] DATETIME NOT NULL,
    [ShippedUtc] DATETIME NULL,
    [DeletedUtc] DATETIME NULL,
    [OperatorId] UNIQUEIDENTIFIER NULL
)
GO
CREATE TABLE [dbo].[fw_Template] (
    [ID] UNIQUEIDENTIFIER NOT NULL DEFAULT (newid()) PRIMARY KEY,
    [Type] NVARCHAR(50) NOT NULL,
    [Content] NVARCHAR(MAX) NOT NULL
)
GO
-- A packing slip prints its body only from this template, so a new database holds the plainest one.
INSERT INTO [dbo].[fw_Template] ([Type], [Content]) VALUES (N'PackingSlipPrintBody', N'{{ProductList}}')
GO
-- ASP.NET Identity's users, roles and their links, as ClientAccountDbContext maps them (EF6).
CREATE TABLE [dbo].[fw_ClientRoles] (
    [Id] NVARCHAR(128) NOT NULL PRIMARY KEY,
    [Name] NVARCHAR(MAX) NULL
)
GO
CREATE TABLE [dbo].[fw_ClientAccounts] (
    [Id] NVARCHAR(128) NOT NULL PRIMARY KEY,
    [UserName] NVARCHAR(MAX) NULL,
    [PasswordHash] NVARCHAR(MAX) NULL,
    [SecurityStamp] NVARCHAR(MAX) NULL,
    [ClientId] UNIQUEIDENTIFIER NULL,
    [Discriminator] NVARCHAR(128) NOT NULL
)
GO
CREATE TABLE [dbo].[fw_ClientAccountRoles] (
    [UserId] NVARCHAR(128) NOT NULL REFERENCES [dbo].[fw_ClientAccounts] ([Id]) ON DELETE CASCADE,
    [RoleId] NVARCHAR(128) NOT NULL REFERENCES [dbo].[fw_ClientRoles] ([Id]) ON DELETE CASCADE,
    PRIMARY KEY ([UserId], [RoleId])
)
GO
CREATE TABLE [dbo].[fw_ClientAccountLogins] (
    [UserId] NVARCHAR(128) NOT NULL REFERENCES [dbo].[fw_ClientAccounts] ([Id]) ON DELETE CASCADE,
    [LoginProvider] NVARCHAR(128) NOT NULL,
    [ProviderKey] NVARCHAR(128) NOT NULL,
    PRIMARY KEY ([UserId], [LoginProvider], [ProviderKey])
)
GO
CREATE TABLE [dbo].[fw_ClientAccountClaims] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserId] NVARCHAR(128) NOT NULL REFERENCES [dbo].[fw_ClientAccounts] ([Id]) ON DELETE CASCADE,
    [ClaimType] NVARCHAR(MAX) NULL,
    [ClaimValue] NVARCHAR(MAX) NULL
)
GO
