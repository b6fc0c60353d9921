/*
 * Groups a contact's summary block, detail blocks and phone-number block as one layout.
 */
namespace CYTEREN.Domain.Services.Contact.Models;

public record OneHubContactScheme(
    OneHubContactBlock SummaryBlock,
    List<OneHubContactBlock> DetailBlocks,
    OneHubContactBlock PhoneNumbersBlock);
