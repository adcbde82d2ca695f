/*
 * A mutable pair of references that can be edited one end at a time while staying in order.
 * Setting Begin past End moves End up to Begin, and setting End before Begin moves Begin down. The
 * Passage getter therefore builds a passage whose begin is not after its end.
 */
using SylaVo.DataAccess;

namespace SylaVo.BusinessLogic.BusinessObjects
{
    public class PassageBuilder
    {
        private Reference begin;
        private Reference end;

        public PassageBuilder(Reference passageStart = null, Reference passageEnd = null)
        {
            this.begin = passageStart;
            this.end = passageEnd;
        }

        public Reference Begin
        {
            get
            {
                return this.begin;
            }
            set
            {
                this.begin = value;
                if (this.begin > this.end)
                {
                    this.end = this.begin;
                }
            }
        }

        public Reference End
        {
            get
            {
                return this.end;
            }
            set
            {
                this.end = value;
                if (this.end < this.begin)
                {
                    this.begin = this.end;
                }
            }
        }

        public Passage Passage
        {
            get
            {
                return new Passage(this.begin, this.end);
            }
            set
            {
                // Copies both ends as they are. A Passage already has Begin at or before End.
                this.begin = value.Begin;
                this.end = value.End;
            }
        }
    }
}
