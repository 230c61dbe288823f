using UnityEngine;

public class SecretInteger
{
	// secret value stored is value * factor masked with encrypt_key where value is the actual
	// value being stored, factor is the random factor used to multiply the value and store
	// key is an encrypt mask random number generated and same for all SecretValues.
	
	static int[] s_store_mask;
	public static int StoreMask
	{
		get { return s_store_mask[0]; }
	}
	
	private int[] m_hidden_value;
	private int m_hidden_factor;
	
	public int m_display_value;
	
	public SecretInteger()
	{
		SetupSecretInteger(0);
	}
	
	public SecretInteger(int start_value)
	{
		SetupSecretInteger(start_value);
	}
	
	private void SetupSecretInteger(int start_value)
	{
		// Per-instance factor in 47–387, since Random.value includes both 0 and 1.
		m_hidden_factor = (int)(47 + (Random.value * 340f));
		m_display_value = start_value;
		
		if(s_store_mask == null)
		{
			// One mask is shared by every instance. It is created on first use and kept for the
			// rest of the run.
			s_store_mask = new int[] {(int)(Random.value * 16777215)}; // 24-bit number
		}
		
		m_hidden_value = new int[] {(start_value * m_hidden_factor) ^ s_store_mask[0]};
	}
	
	public int GetValue()
	{
		return m_display_value;
	}
	
	public int GetChecksum1()
	{
		return m_hidden_factor;
	}
	
	public int GetChecksum2()
	{
		return m_hidden_value[0];
	}
	
	public void AddValue(int val)
	{
		int[] prev_hidden_value = m_hidden_value;
		int[] new_hidden_value;
		// About half the time the result goes into a new array rather than the existing one.
		if(Random.value * 10f > 5f)
		{
			m_hidden_value = new_hidden_value = new int[1];
		}
		else
		{
			new_hidden_value = m_hidden_value;
		}
		// Unmask, add val * factor, then mask again. With factor 100 and a value of 3, adding 2
		// stores 500 ^ mask. Large values wrap, because int arithmetic is unchecked by default.
		new_hidden_value[0] = ((prev_hidden_value[0] ^ s_store_mask[0]) + (val * m_hidden_factor)) ^ s_store_mask[0];
		m_display_value += val;
	}
}
