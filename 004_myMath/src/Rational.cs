namespace myMath {
    using System;

    /// Struct of a Rational (= a fraction) which contains two variables:
    /// nominator and denominator with value checking
    public struct Rational: ICloneable, IComparable {

        private long nominator;
        
        private long denominator;

        public Rational (long nominator, long denominator) {
            // Checked before any field is set, so no instance holds a zero denominator.
            if (denominator == 0)
                throw new Exception("Division by Zero");
            else {
                this.nominator = nominator;
                this.denominator = denominator;
                norm();
            }
        }
        
        public long nom {
            get { return nominator; }
		}
		
        public long denom {
            get { return denominator; }
		}
		
		// indexer
        public long this[int index] {
            get {
				if (index == 0)
					return nominator;
				else if (index == 1)
					return denominator;
				else
					throw new Exception("Index out of Range");
			}
		}
		
        /// <summary>
        /// Keeps three decimal places, truncating toward zero: 0.1239 gives 123/1000, and 0.5 gives
        /// 500/1000, reduced to 1/2.
        /// </summary>
        public Rational(double d) : this(((long)(d * 1000)), 1000) {
        }

        ///Static methods:

        /// Multiplies r1 with r2 (r1*r2)
        public static Rational operator *(Rational r1, Rational r2) {
            return new Rational((r1.nominator * r2.nominator), (r1.denominator * r2.denominator));
        }

        /// Adds r1 with r2 (r1+r2)
        public static Rational operator +(Rational r1, Rational r2) {
            // Cross-multiplies, then the constructor reduces, e.g. 1/2 + 1/2 = 4/4 = 1.
            return new Rational((r1.nominator * r2.denominator + r2.nominator * r1.denominator),
            (r1.denominator * r2.denominator));
        }
        
        /// Subtracts r1 with r2 (r1-r2)
        public static Rational operator -(Rational r1, Rational r2) {
            return new Rational((r1.nominator * r2.denominator - r2.nominator * r1.denominator),
            (r1.denominator * r2.denominator));
        }

        /// Compares r1 with r2 (r1 == r2)
        public static bool operator ==(Rational r1, Rational r2) {
            return r1.Equals(r2);
        }

        /// Computes wether r1 is not equal to r2 (r1 != r2)
        public static bool operator !=(Rational r1, Rational r2) {
            return !(r1 == r2);
        }
		
		public int CompareTo(object o) {
			Rational tmp = this - (Rational)o;
            // Multiplies both signs; norm keeps the denominator positive, so this is the
            // nominator's sign.
            return Math.Sign(tmp.nominator) * Math.Sign(tmp.denominator);
		}

		public override int GetHashCode(){
			return nominator.GetHashCode() + denominator.GetHashCode();
		}
        
		public override bool Equals(object o) {
            if (!(o is Rational)) return false;
			Rational r = (Rational) o;
			// Compares fields directly, relying on norm having reduced both values first.
			return nominator == r.nominator && denominator == r.denominator;
        }
        
        /// Casts a Rational to a double
        public static implicit operator double(Rational r) {
            return (r.nominator / (double) r.denominator);
        }

        /// Casts a Double to a Rational
        public static implicit operator Rational(double d) {
            return new Rational(d);
        }
        
        public override string ToString() {
            if (denominator == 1)
                return String.Format("{0}",
                nominator);
            else
                return String.Format("{0}/{1}",
                	nominator, denominator);
        }
		
		public Object Clone() {
			return this.MemberwiseClone();
		}
		
		/// <summary>
		/// Divides both parts by their gcd, so 12/18 becomes 2/3 and any zero becomes 0/1; the
		/// gcd takes the denominator's sign, so the sign moves to the nominator: 1/-2 becomes -1/2.
		/// </summary>
		private void norm() {
			long gcd = Math.Abs(Rational.gcd(nominator, denominator)) * Math.Sign(denominator);
			if (gcd != 1) {
				nominator /= gcd;
				denominator /= gcd;
			}
		}
		
		private static long gcd(long a, long b) {
			// The swap makes a at least b before Euclid's loop runs.
			if (a < b) return gcd(b, a);
			
			long rest = 1;
			while(b != 0) {
				rest = a % b;
				a = b;
				b = rest;
			}
			return a;
		}
    }
}
