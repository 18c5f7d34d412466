/*
 * Stores frame part results: add, update, look up by date and list all.
 */
using System;
using System.Collections.Generic;

public interface IRepository
{
    IFramePartResult Add(IFramePartResult item);
    IFramePartResult Update(IFramePartResult item);
    IFramePartResult GetByDate(DateTime date);
    IEnumerable<IFramePartResult> GetAll();
}
