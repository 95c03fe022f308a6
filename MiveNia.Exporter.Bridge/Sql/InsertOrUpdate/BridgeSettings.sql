MERGE [spexp].[BridgeSettings] WITH (HOLDLOCK) AS target
USING (SELECT @Id AS Id) AS source
    ON target.Id = source.Id
WHEN MATCHED THEN
    UPDATE SET
        Scheme = @Scheme,
        HostName = @HostName,
        ApiVersion = @ApiVersion,
        ConnectorPath = @ConnectorPath,
        ConnectorVersion = @ConnectorVersion,
        CompanyId = @CompanyId,
        TenantId = @TenantId,
        Environment = @Environment,
        ClientId = @ClientId,
        ClientSecret = @ClientSecret,
        OAuthScheme = @OAuthScheme,
        OAuthHostName = @OAuthHostName,
        OAuthPath = @OAuthPath,
        PageSize = @PageSize,
        BatchSize = @BatchSize,
        StartDate = @StartDate,
        ChangedOn = @ChangedOn
WHEN NOT MATCHED THEN
    INSERT (Scheme, HostName, ApiVersion, ConnectorPath, ConnectorVersion, CompanyId, TenantId, Environment,
            ClientId, ClientSecret, OAuthScheme, OAuthHostName, OAuthPath, PageSize, BatchSize, StartDate, ChangedOn)
    VALUES (@Scheme, @HostName, @ApiVersion, @ConnectorPath, @ConnectorVersion, @CompanyId, @TenantId, @Environment,
            @ClientId, @ClientSecret, @OAuthScheme, @OAuthHostName, @OAuthPath, @PageSize, @BatchSize, @StartDate, @ChangedOn)
OUTPUT inserted.Id;
