/*
 * States of a TCGO migration, numbered zero to four as declared.
 */
namespace Platform.Sdk.Models.Migration
{
    public enum TCGOMigrationStatus
    {
        NO_MIGRATION,
        NOT_MIGRATED,
        MIGRATION_STARTED,
        MIGRATED,
        FAILURE
    }
}
