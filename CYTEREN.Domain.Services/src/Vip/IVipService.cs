/*
 * Exposes VIP users as a DynamicData change stream, plus a list of ids that Replace swaps in.
 */
using System;
using System.Collections.Generic;
using DynamicData;
using CYTEREN.Domain.Services.Common;

namespace CYTEREN.Domain.Services.Vip;

public interface IVipService
{
    IObservable<IChangeSet<UserDetails>> Connect();
    List<string> Vips { get; }

    void Replace(List<string> userIds);
}
