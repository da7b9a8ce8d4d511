/*
 * Two account choices: reuse an existing account or add a new one.
 */
namespace Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource
{
    public enum AccountOption
    {
        UseExistingAccount,
        AddNewAccount
    }
}
